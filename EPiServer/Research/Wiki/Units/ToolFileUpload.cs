using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EPiServer.Web.Hosting;
using EPiServer.Research.Wiki.Core;
using EPiServer.Research.Wiki.DynamicContent;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// File upload is used within input form. For example when editing an article page.
    /// </summary>
    public class ToolFileUpload : WikiElement
    {
        protected Repeater FileList;
        protected FileUpload NewFile;
        protected Button UploadBtn;

        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/ToolFileUpload.ascx";
        }
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UploadBtn.Click += new EventHandler(UploadBtn_Click);

            UnifiedDirectory dir = CurrentPage.GetPageDirectory(false);
            if (null != dir)
            {
                IEnumerable<string> files = from f in dir.GetFiles() select f.VirtualPath;


                FileList.DataSource = files;
                FileList.DataBind();
            }

        }

        /// <summary>
        /// Deletes the command.
        /// </summary>
        /// <param name="Sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
        protected void DeleteCommand(Object Sender, CommandEventArgs e)
        {
            if (e.CommandName == "DELETEFILE")
            {
                UnifiedFile[] files = CurrentPage.GetPageDirectory(false).GetFiles();
                UnifiedFile f = (from uf in files
                 where uf.VirtualPath == e.CommandArgument.ToString()
                 select uf).FirstOrDefault();
                if (f != null)
                    f.Delete();
                Response.Redirect(CurrentPage.LinkURL);

            }

        }

        /// <summary>
        /// Handles the Click event of the UploadBtn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void UploadBtn_Click(object sender, EventArgs e)
        {
            if (!NewFile.HasFile)
                return;
            UnifiedDirectory dir = CurrentPage.GetPageDirectory(true);
            UnifiedFile f = dir.CreateFile(NewFile.FileName);
            System.IO.Stream streamToDb = f.Open(System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
            streamToDb.Write(NewFile.FileBytes, 0, NewFile.FileBytes.Length);
            streamToDb.Close();

            Response.Redirect(CurrentPage.LinkURL);
        }
    }
}
