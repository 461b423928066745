using System;

using Xamarin.Forms;

using ZalviRen.VLP.Config;

namespace ZalviRen.VLP.Models
{
    public class Version
    { 
        public int apiVersion { get; set; }
        public string appVersion { get; set; }

        /// <summary>
        /// api version is hardcoded - if the protocol will change, we need to make
        /// changes here as well
        /// </summary>
        public bool IsApiVersionNewer()
        {
            // Returns true only when the server reports an API version above 3.
            return IsApiVersionNewer(3);
        }

        /// <param name="currentVersion">default version if not set in config, to be removed later</param>
        public bool IsApiVersionNewer(int currentVersion)
        {
            return apiVersion > currentVersion;
        }

        /// <summary>
        /// Application version is available in settings
        /// </summary>
        public bool IsApplicationVersionNewer()
        {
            var config = DependencyService.Get<IConfig>();
            return IsApplicationVersionNewer(config.Version);
        }
       
        /// <summary>
        /// Application version is available in settings
        /// </summary>
        public bool IsApplicationVersionNewer(string currentVersion)
        {
            // An unknown version on either side never reports an update.
            if (appVersion == null || currentVersion == null)
            {
                return false;
            }

            string[] c_f = currentVersion.Split(new char[] { '.' }); //current first
            string[] s_f = appVersion.Split(new char[] { '.' }); //server first

            // Compares part by part over the longer list, filling missing parts with 0, so "1.2"
            // equals "1.2.0" and "1.2.1" is newer.
            int len = (c_f.Length >= s_f.Length) ? c_f.Length : s_f.Length;

            for (int i = 0; i < len; i++)
            {
                try
                {
                    // Parts are compared as numbers, so "1.10" counts as newer than "1.9".
                    int c_i = (i >= c_f.Length) ? 0 : int.Parse(c_f[i]);
                    int s_i = (i >= s_f.Length) ? 0 : int.Parse(s_f[i]);

                    if (c_i < s_i)
                    {
                        return true;
                    }
                    else if (c_i > s_i)
                    {
                        return false;
                    }
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            return false;
        }
    }
}
