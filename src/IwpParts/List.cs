using System.Collections.Generic;

namespace IntraWeb.IWP.IwpParts
{
    public partial class List : BaseIwpPart
    {
        /// <summary>
        /// Readonly field, so the list instance never changes; only its contents do.
        /// </summary>
        public readonly List<string> Items = new List<string>();

        public bool Ordered { get; set; }
    }
}
