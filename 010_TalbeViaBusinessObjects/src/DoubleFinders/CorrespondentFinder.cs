/*
 * Defines a disposable subscription to a double finder's Progress event and a parser that turns a
 * correspondent title into short match keys. CorrespondentParser loads organization-form names
 * once in its constructor. Parse splits the title on spaces and dots, then cleans and upper-cases
 * each piece. It drops pieces equal to an organization form and keeps at most the first four
 * characters of the rest.
 */
using System.Collections.Generic;
using System.Linq;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;

using System.Text;

namespace TalbeVia.BusinessObjects.DoubleFinders
{
    public sealed class CorrespondentFinderSubscription : TalbeVia.Common.Interfaces.CommonTypes.Utils.DisposableSubscription<IDoubleFinder, System.EventHandler<DoubleFinderProgressEventArgs>>
    {
        public CorrespondentFinderSubscription(IDoubleFinder source, System.EventHandler<DoubleFinderProgressEventArgs> handler)
            : base(source, handler)
        {
        }

        /// <summary>
        /// The overrides attach and detach the handler on the finder's Progress event for the base
        /// subscription type.
        /// </summary>
        protected override void Subscribe(IDoubleFinder source, System.EventHandler<DoubleFinderProgressEventArgs> handler)
        {
            source.Progress += handler;
        }

        protected override void Unsubscribe(IDoubleFinder source, System.EventHandler<DoubleFinderProgressEventArgs> handler)
        {
            source.Progress -= handler;
        }
    }


    public class CorrespondentParser
    {
        /// <summary>
        /// Starts empty, so Parse filters nothing when the ORGANIZATIONSFORMS vocabulary is absent.
        /// </summary>
        private List<string> _organizationForms = new List<string>();

        public CorrespondentParser()
        {
            var forms = VocabulariesLists.Instance["ORGANIZATIONSFORMS"];
            if (forms != null)
            {
                var rows = forms.SelectMembers("Name", "");
                _organizationForms = (from r in rows select r.GetString("Name")).ToList();
            }
        }

        public IList<string> Parse(string title)
        {
            // For example, "Alpha. beta-co" splits into "Alpha", "" and "beta-co"; the empty piece
            // is dropped, and the others become "ALPH" and "BETA" (the hyphen counts as
            // punctuation).
            string[] fields = title.Split(new char[]{' ', '.'});
            var sbs = from s in fields where s.Length > 0 select new StringBuilder(s);
            var res = new List<string>();
            foreach (var sb in sbs)
            {
                Trim(sb);
                UpperCase(sb);
                // The comparison ignores case but runs after punctuation has been stripped from
                // the piece.
                if (_organizationForms.Contains(sb.ToString(), System.StringComparer.InvariantCultureIgnoreCase))
                    continue;
                // A piece made only of punctuation is empty by now and is skipped.
                if (sb.Length == 0) continue;
                // Keys are cut to four characters, e.g. "Talbevia" gives "ZALD".
                if (sb.Length > 4) sb.Length = 4;
                res.Add(sb.ToString());
            }
            return res;
        }

        private void UpperCase(StringBuilder sb)
        {
            // Walking backwards lets Remove delete a character without shifting the ones still to
            // be visited.
            for(int i = sb.Length-1; i >= 0; --i)
            {
                sb[i] = char.ToUpperInvariant(sb[i]);
                if (char.IsPunctuation(sb[i]))
                    sb.Remove(i, 1);
            }
        }

        private static void Trim(StringBuilder sb)
        {
            int pos = 0;
            while (pos < sb.Length && sb[pos] == ' ')
            {
                pos++;
            }

            if (pos > 0)
                sb.Remove(0, pos);

            // If the builder held only spaces, pos ends at -1 and this Remove clears what is left.
            pos = sb.Length-1;
            while (pos >= 0 && sb[pos] == ' ')
            {
                pos--;
            }
            sb.Remove(pos+1, sb.Length-pos-1);
        }
    }
}
