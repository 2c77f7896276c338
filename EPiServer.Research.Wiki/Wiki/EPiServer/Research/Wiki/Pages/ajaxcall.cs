/*
 * Declares a class ajaxcall with no state and only a parameterless constructor.
 */
namespace Wiki.EPiServer.Research.Wiki.Pages
{
    public class ajaxcall
    {
        public ajaxcall()
        {
        }

    }
}
