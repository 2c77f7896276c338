/*
 * Answers autocomplete lookups in plain text: article names matching q, one per line, cut to limit
 * when limit parses as an integer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace EPiServer.Research.Wiki.Pages
{
    public partial class Autocomplete : TemplatePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string query = Request.QueryString["q"];
            string maxLimit = Request.QueryString["limit"];

            if (!string.IsNullOrEmpty(query))
            {
                StringBuilder sb = new StringBuilder();

                List<string> names = WikiManager.Instance.FindWikiArticleArray(this.CurrentPageLink, query);

                int limit;
                // A missing or non-numeric limit writes every match; with limit=5, only the first
                // five names are written.
                foreach (string name in int.TryParse(maxLimit, out limit) ? names.Take(limit) : names)
                {
                    sb.Append(name).Append("\n");
                }

                Response.Write(sb.ToString());
                Response.End();


            }
        }
    }
}
