/*
 * Breadcrumb navigation tag: an inline enumeration preset to the "crumb" method, with items joined
 * by " » ".
 */
using System;
using IntraWeb.HTML.Tags;
using IntraWeb.IWP.Parsers;
using IntraWeb.HTML;
using Atozed.Core;

namespace IntraWeb.IWP.Tags.Nav
{
    public class Crumbs : Enum.Inline
    {
        public Crumbs()
        {
            Method = "crumb";
            Delim = " » ";
        }
    }
}
