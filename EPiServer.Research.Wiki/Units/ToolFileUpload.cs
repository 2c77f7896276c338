/*
 * User control that lists, uploads and deletes files in the current page's file directory.
 * Page_Load wires up the upload button and, when a directory exists, binds the repeater to the
 * virtual paths of its files. Upload writes the posted bytes into a new file, asking for the
 * directory to be created. Delete matches the command argument against those virtual paths. Both
 * handlers redirect to the page's link URL so the list is rebuilt.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer.Web.Hosting;

namespace EPiServer.Research.Wiki.Units
{
    public class ToolFileUpload : WikiElement
    {
        protected Repeater  FileList;
        protected FileUpload NewFile;
        protected Button UploadBtn;
        
        protected override string GetAscxUrl()
        {
            return "~/EPiServer.Research.Wiki/Units/ToolFileUpload.ascx";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            UploadBtn.Click += UploadBtn_Click;
            var dir = CurrentPage.GetPageDirectory(false);

            if (dir != null)
            {
                var files = dir.GetFiles().Select(uf => uf.VirtualPath);
                FileList.DataSource = files;
                FileList.DataBind();
            }
        }

        protected void DeleteCommand(Object Sender, CommandEventArgs e)
        {
            if(e.CommandName=="DELETEFILE")
            {
                var files = CurrentPage.GetPageDirectory(false).GetFiles();
                // Only a file whose virtual path exactly equals the argument is deleted; an
                // unmatched argument deletes nothing but still redirects.
                var deleteFile = files.Where(uf => uf.VirtualPath == e.CommandArgument.ToString()).FirstOrDefault();
                if (deleteFile != null)
                    deleteFile.Delete();
                Response.Redirect(CurrentPage.LinkURL);
            }
        }

        void UploadBtn_Click(object sender, EventArgs e)
        {
            // With no posted file, nothing is written and no redirect happens.
            if (!NewFile.HasFile)
            {
                return;
            }
            UnifiedDirectory dir = CurrentPage.GetPageDirectory(true);
            UnifiedFile newFile = dir.CreateFile(NewFile.FileName);
            Stream stream = newFile.Open(FileMode.OpenOrCreate, FileAccess.Write);
            stream.Write(NewFile.FileBytes, 0, NewFile.FileBytes.Length);
            stream.Close();
            Response.Redirect(CurrentPage.LinkURL);
        }
    }
}
