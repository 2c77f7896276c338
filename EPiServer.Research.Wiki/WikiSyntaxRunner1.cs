namespace EPiServer.Research.Wiki
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Runs the WikiSyntax pattern. The same pattern and options (without Compiled) go through the
    /// framework's interpreter, and each group's captures are reported under the group number that
    /// WikiSyntax's capnames gives its name.
    /// </summary>
    internal class WikiSyntaxRunner1 : RegexRunner
    {
        private Regex interpreted;
        private Match next;

        private Regex Interpreted
        {
            get
            {
                if (interpreted == null)
                    interpreted = new Regex(runregex.ToString(), runregex.Options & ~RegexOptions.Compiled);
                return interpreted;
            }
        }

        protected override bool FindFirstChar()
        {
            next = Interpreted.Match(runtext.Substring(0, runtextend), runtextpos);
            if (!next.Success)
            {
                runtextpos = runtextend;
                return false;
            }
            runtextpos = next.Index;
            return true;
        }

        protected override void Go()
        {
            if (next == null || !next.Success || next.Index != runtextpos)
                return;

            foreach (string name in Interpreted.GetGroupNames())
            {
                int number = runregex.GroupNumberFromName(name);
                if (number < 0)
                    continue;
                foreach (Capture c in next.Groups[name].Captures)
                    Capture(number, c.Index, c.Index + c.Length);
            }
            runtextpos = next.Index + next.Length;
        }

        protected override void InitTrackCount()
        {
            runtrackcount = 1;
        }
    }
}
