/*
 * Loads a config file through Xml.Load and casts the result to Base, so typed config loaders have
 * a common entry point.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace IntraWeb.IWP.Configs
{
    public class Base : Xml
    {
        public static new Base Load(string aPathname, Type aType)
        {
            return (Base)Xml.Load(aPathname, aType);
        }
    }
}
