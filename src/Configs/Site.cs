/*
 * Loads the site config "Site#.cfg" and records the directory it came from as the site's RootPath.
 * LoadUp finds that file by crawling up from a path with no root limit. It returns null when no
 * site file is found.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace IntraWeb.IWP.Configs
{
    public class Site : Base
    {
        public static new decimal MinVersion = 1;

        public String Name;

        protected String mRootPath;

        public String RootPath
        {
            get { return mRootPath; }
        }


        public static Site Load(String aPathname)
        {
            Site lSite = Load(aPathname, typeof(Site)) as Site;

            // RootPath is not serialized. It is always derived from the config file's folder, so
            // moving the file moves the root.
            lSite.mRootPath = System.IO.Path.GetDirectoryName(aPathname);

            return lSite;
        }

        public static Site LoadUp(string aPath)
        {
            // A null root lets the search go up as far as CrawlUp allows.
            var lSite = PathFinder.CrawlUp(null, aPath, "Site#.cfg");
            if (lSite == null)
            {
                return null;
            }
            return Load(lSite);
        }
    }
}
