// Writes a copy of Debian's xsp4.exe whose Mono.Security.Protocol.Tls types come from the stand-in assembly
// of that name (Mono 6.8's Mono.Security no longer has them, and xsp4 4.2 does not start without them).
namespace TalbeVia.WebService.Xsp4
{
	using System;
	using System.Linq;
	using Mono.Cecil;

	internal static class Retarget
	{
		private static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: Xsp4Retarget SOURCE-xsp4.exe TARGET-xsp4.exe");
				return 2;
			}
			var module = ModuleDefinition.ReadModule(args[0]);
			var tls = new AssemblyNameReference("Mono.Security.Protocol.Tls", new Version(1, 0, 0, 0));
			module.AssemblyReferences.Add(tls);
			int moved = 0;
			foreach (var type in module.GetTypeReferences().Where(t => t.Namespace == "Mono.Security.Protocol.Tls" && t.Scope.Name == "Mono.Security"))
			{
				type.Scope = tls;
				moved++;
			}
			// Without its strong name the copy is not taken for the one in the GAC when xsp4 loads itself anew
			// in its application domain.
			module.Assembly.Name.PublicKey = new byte[0];
			module.Attributes &= ~ModuleAttributes.StrongNameSigned;
			module.Write(args[1]);
			Console.WriteLine("{0}: {1} TLS types now from {2}", args[1], moved, tls.Name);
			return 0;
		}
	}
}
