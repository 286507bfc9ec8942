/*
 * Describes a per-directory config, read from a "Dir#.cfg" file, with a page template, feed
 * settings and a string dictionary called Data. LoadUp builds the effective config for a
 * directory. It merges that directory's own file with every ancestor file found up to the root.
 * Nearer files take precedence. Data is not handled by the XML field mapping. It is read and
 * written through the ReadExtraXML and WriteExtraXML hooks.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IntraWeb.IWP.Configs
{
    public class Dir : Base
    {
        /// <summary>
        /// Feed options are plain fields. The nullable ones let an absent setting stay distinct
        /// from false or 0. LoadUp does not merge them from parent directories.
        /// </summary>
        public class FeedClass
        {
            public string Method;
            public string Pattern;
            public string SortBy;
            public string SortOrder;
            public bool? ExcludeIndex;
            public bool? IncludeSubDirs;
            public int? MaxCount;
            public string Copyright;
            public string Title;
            public string Description;
        }
        public static new decimal MinVersion = 1;
        
        public string Template;
        public FeedClass Feed;

        /// <summary>
        /// Backing store for Data. It is replaced on read by ReadExtraXML, so references taken
        /// before loading do not see the loaded values.
        /// </summary>
        protected Dictionary<string, string> mData = new Dictionary<string, string>();

        [XmlIgnore]
        public Dictionary<string, string> Data
        {
            get
            {
                return mData;
            }
            set
            {
                mData = value;
            }
        }

        public static new Dir Load(string aPathname)
        {
            return Base.Load(aPathname, typeof(Dir)) as Dir;
        }

        /// <summary>
        /// Starts from aPath's own Dir#.cfg, or an empty Dir if there is none. Each loop pass then
        /// moves one directory up and asks CrawlUp for the next Dir#.cfg toward aPathRoot. Only
        /// Template and Data are inherited. A value already set is never overwritten, so the
        /// nearest directory wins.
        /// </summary>
        public static Dir LoadUp(string aPathRoot, string aPath)
        {
            Dir lDirConfig;
            var lDirConfigPN = System.IO.Path.Combine(aPath, "Dir#.cfg");
            if (File.Exists(lDirConfigPN))
            {
                lDirConfig = Load(lDirConfigPN);
            }
            else
            {
                lDirConfig = new Dir();
            }

            while (true)
            {
                aPath = Directory.GetParent(aPath).FullName;
                // A null result means no further config exists up to aPathRoot, and that ends the
                // merge.
                lDirConfigPN = PathFinder.CrawlUp(aPathRoot, aPath, "Dir#.cfg");
                if (lDirConfigPN == null)
                {
                    break;
                }

                var lDir = Load(lDirConfigPN);
                // A parent's template is used only when no nearer config has named one.
                if (lDirConfig.Template == null)
                {
                    lDirConfig.Template = lDir.Template;
                }
                // Parent keys fill gaps only. For example, child {a=1} merged with parent
                // {a=2,b=3} gives {a=1,b=3}.
                foreach (var d in lDir.Data)
                {
                    if (!lDirConfig.Data.ContainsKey(d.Key))
                    {
                        lDirConfig.Data.Add(d.Key, d.Value);
                    }
                }
            }

            return lDirConfig;
        }

        protected override void ReadExtraXML(XmlReader aReader)
        {
            // The "Data" element is read into a new dictionary, which replaces any entries added
            // before loading.
            mData = ReadDictionary(aReader, "Data", true);
        }

        protected override void WriteExtraXML(XmlWriter aWriter)
        {
            WriteDictionary(aWriter, Data, "Data");
        }
    }
}
