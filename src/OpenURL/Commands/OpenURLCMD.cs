/*
 * Command that passes the URL given at construction to Application.OpenURL when executed.
 */
using UnityEngine;

namespace OpenURL.Commands
{
    public class OpenURLCMD
    {
        private string url;

        public OpenURLCMD(string url)
        {
            this.url = url;
        }

        public void Execute()
        {
            Application.OpenURL(url);
        }
    }
}
