using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer;
using EPiServer.Core;
using EPiServer.Common;
using EPiServer.Common.Tags;


namespace EPiServer.Templates.RelatePlus.Templates.PageEntity.TagBox
{
    /// <summary>
    /// Provides a web service to return matching tags back to the client.
    /// </summary>
    public class TagBoxAjax : Page
    {
        /// <summary>
        /// Autocomplete feed. Each line is "name|id", read by the client script.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Response.ContentType = "text/plain";
            // The expiry date lies in the past, so browsers and proxies fetch fresh tags every
            // time.
            Response.Cache.SetExpires(DateTime.Now.AddDays(-1));

            
            // If the "q" parameter is missing, the token is null and Contains throws.
            string token = Request.QueryString["q"];           
           
            int iTotalTags;

            //HybridDictionary to keep a list of matching tags, prevents the autocompleter from returning duplicates
            HybridDictionary tags = new HybridDictionary(false);

            //Get first all predefined tags that match
            PredefinedTagCollection pdts = TagHandler.GetPredefinedTags();
            foreach (IPredefinedTag pdt in pdts)
            {
                // Case-sensitive substring match. Predefined tags are added first, so they come
                // before the others.
                if (pdt.Tag.Name.Contains(token))
                {
                    tags.Add(pdt.Tag.ID, pdt.Tag.Name);
                }
            }

            //Then get all tags and add those that match the query and are not already on the Hybrid Dictionary
            TagCollection tc = TagHandler.GetTags(null, null, 1, 500, out iTotalTags);
            foreach (Tag myTag in tc)
            {
                // Tags already listed as predefined are skipped, so no id appears twice.
                if (myTag.Name.Contains(token) && !tags.Contains(myTag.ID))
                {
                    tags.Add(myTag.ID, myTag.Name);
                }
            }
                                         
            //Then write out the tags
            foreach (DictionaryEntry myDictionaryEntry in tags)
            {
                Response.Write(myDictionaryEntry.Value + "|" + myDictionaryEntry.Key + "\n");
            }
                        
        }
    }
}
