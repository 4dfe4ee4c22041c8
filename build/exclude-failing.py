#!/usr/bin/env python3
"""Build a project; exclude first-commit files that fail, part by part, until it builds green.
Run from the root (or set ROOT); set TALBEVIA_OUT to build beside other builds.
usage: build/exclude-failing.py PROJECT.csproj [--parts 010,011] [--reset PART ...] [--fresh] [--once]
--fresh: first empty every exclusion list but its 'duplicate of' entries (rebuilds all lists).
--parts: act only on errors in files of these parts (others are counted, then ignored).
--reset PART: drop PART's exclusion list first (to re-include what compiles now)."""
import subprocess, sys, re, os, collections
root = os.environ.get('ROOT', os.getcwd())
os.chdir(root)
args = sys.argv[1:]
only = args[args.index('--parts') + 1].split(',') if '--parts' in args else None
proj = args[0]
ERR = re.compile(r'^(/[^(]+)\((\d+),(\d+)\): error (CS\d+): (.*?) \[')
def props(part):
    return f'build/exclude/{part}.props'
def load(part):
    p = props(part)
    if not os.path.exists(p): return []
    return re.findall(r'    <!-- (.*?) -->\n    <Compile Remove="\$\(Root\)(.*?)" />', open(p).read())
def save(part, entries):
    p = props(part)
    out = ['<Project>', f'  <!-- Part {part}: files that do not compile yet, each with its reason. -->', '  <ItemGroup>']
    for reason, f in sorted(entries, key=lambda e: e[1]):
        out.append(f'    <!-- {reason} -->')
        out.append(f'    <Compile Remove="$(Root){f}" />')
    out += ['  </ItemGroup>', '</Project>', '']
    open(p, 'w').write('\n'.join(out))
if '--fresh' in args:
    # Only the parts this project compiles: its Compile Include folders, less those its Exclude names.
    text = open(proj).read()
    inc = re.findall(r'Compile Include="\$\(Root\)(\d\d\d)_', text) + (['0*'] if 'Include="$(Root)0*/' in text else [])
    skip = re.findall(r'\$\(Root\)(\d\d\d)_\*/\*\*', text)
    for p in sorted(os.listdir('build/exclude')):
        part = p[:3]
        if ('0*' in inc or part in inc) and part not in skip:
            save(part, [e for e in load(part) if e[0].startswith('duplicate of')])
if '--reset' in args:
    for part in args[args.index('--reset') + 1:]:
        if part.startswith('--'): break
        save(part, [])
def reason(code, msg):
    m = re.match(r"The type or namespace name '(.+?)' could not be found", msg)
    if m: return f'missing type {m.group(1)}'
    m = re.match(r"The type or namespace name '(.+?)' does not exist in the namespace '(.+?)'", msg)
    if m: return f'missing {m.group(2)}.{m.group(1)}'
    m = re.match(r"The name '(.+?)' does not exist in the current context", msg)
    if m: return f'missing name {m.group(1)}'
    m = re.match(r"'(.+?)' does not contain a definition for '(.+?)'", msg)
    if m: return f'missing member {m.group(1)}.{m.group(2)}'
    m = re.match(r"'(.+?)' does not implement interface member '(.+?)'", msg)
    if m: return f'needs member {m.group(2)}'
    m = re.match(r"The namespace '(.+?)' already contains a definition for '(.+?)'", msg)
    if m: return f'duplicate type {m.group(1)}.{m.group(2)}'
    return f'{code}: {msg}'[:160]
for it in range(200):
    r = subprocess.run(['dotnet', 'build', proj, '-nologo', '-v', 'q', '-clp:NoSummary'], capture_output=True, text=True)
    errs = collections.OrderedDict()
    other = []
    ignored = set()
    for line in r.stdout.splitlines():
        m = ERR.match(line.strip())
        if not m: continue
        rel = os.path.relpath(m.group(1), root)
        if re.match(r'^\d\d\d_', rel):
            if only and rel[:3] not in only:
                ignored.add(rel); continue
            errs.setdefault(rel, reason(m.group(4), m.group(5)).replace('--', '-'))
        else:
            other.append(line.strip())
    if ignored: print(f'{len(ignored)} files of other parts have errors (ignored)')
    if other and only: print(f'WARNING: {len(set(other))} errors outside first-commit parts (stubs or tests), e.g.: ' + sorted(set(other))[0])
    if other and not only:
        print('errors outside first-commit parts:'); print('\n'.join(sorted(set(other))[:50])); sys.exit(1)
    if not errs:
        if r.returncode != 0 and not only and not ignored:
            print(r.stdout[-3000:]); sys.exit(1)
        print(f'green after {it} rounds'); break
    byPart = collections.defaultdict(list)
    for f, rs in errs.items(): byPart[f[:3]].append((rs, f))
    for part, new in byPart.items():
        save(part, load(part) + new)
    print(f'round {it}: excluded {len(errs)} files', flush=True)
    if '--once' in args: break
