/*
 * Holds an IWP document's title, template and ordered list of parts. It is serialized through the
 * Xml base class, with the parts written and read as an extra object list named "Items". An IwpDoc
 * is loaded either from its XML file or from an HTML file mapped through HtmlToIWP.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using IntraWeb.HTML;
using IntraWeb.HTML.Tags;
using System.Xml.Serialization;
using IntraWeb.IWP.IwpParts;
using System.Xml;
using IntraWeb.HTML.Parsers;

namespace IntraWeb.IWP
{
	public class IwpDoc : Xml
	{
		/// <summary>
		/// Hidden from the XML serializer; WriteExtraXML and ReadExtraXML carry the parts instead.
		/// </summary>
		[XmlIgnore]
		public List<IntraWeb.IWP.IwpParts.BaseIwpPart> Items
		{
			get
			{
				return mItems;
			}
		}

		[XmlIgnore]
		public BaseIwpPart this[int i]
		{
			get
			{
				return mItems[i];
			}
		}

		public string Title { get; set; }

		public string Template { get; set; }

		protected List<BaseIwpPart> mItems = new List<BaseIwpPart>();

		protected override void WriteExtraXML(XmlWriter aWriter)
		{
			WriteObjectList(aWriter, (from item in mItems select (object)item).ToArray(), "Items");
		}

		protected override void ReadExtraXML(XmlReader aReader)
		{
			var items = ReadObjectList(aReader, typeof(BaseIwpPart).Namespace, "Items");
			// Each object read back is cast to BaseIwpPart, and the result replaces the whole
			// list.
			mItems = (from item in items select (BaseIwpPart)item).ToList();
		}

		public static IwpDoc Load(string aPathname)
		{
			return (IwpDoc)Load(aPathname, typeof(IwpDoc));
		}

		public static IwpDoc LoadHTML (string aPathname)
		{
			Body body;
			using (var reader = File.OpenText(aPathname))
			{
				var tokenizer = new HtmlTokenizer(reader);
				tokenizer.Execute(null);
				// The tokenizer's Body is taken after Execute, and the file is closed before
				// mapping starts.
				body = tokenizer.Body;
			}
			HtmlToIWP mapper = new HtmlToIWP(body);
			return mapper.ToDoc();
		}

		public static decimal MinVersion = 1M;
	}
}
