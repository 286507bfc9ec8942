using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IntraWeb.HTML.Tags;
using IntraWeb.IWP;
using IntraWeb.IWP.IwpParts;

namespace IntraWeb.IWP
{
	public class HtmlToIWP
	{
		protected Body mBody;
		protected IwpDoc mDoc;
		protected StringBuilder mText = new StringBuilder();
	
		public HtmlToIWP (Body aBody )
		{
			mBody = aBody;
		}
		
		protected string ContentToString(string aText)
		{
			// This removes whitespace from front and end of string
			return aText.Trim();
		}
		
		protected void AddContent()
		{
			// The buffer is trimmed and added only when something remains, but it is cleared
			// either way.
			string content = ContentToString(mText.ToString());
			if (content.Length > 0)
			{
				var tag = new IntraWeb.IWP.IwpParts.Content() { Text = ProcessText(content) }; 
				mDoc.Items.Add(tag);
			}
			mText.Clear();
		}
		
		protected string ProcessText(string aText)
		{
			// After ConvertWhitespace, splitting on spaces with empty entries removed and joining
			// with one space turns " a   b " into "a b".
			string[] parts = BaseTag.ConvertWhitespace(aText).Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			var buff = new StringBuilder();
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0)
				{
					buff.Append(" ");
				}
				buff.Append(parts[i]);
			}

			return buff.ToString();
		}
		
		protected void AddPart (BaseIwpPart aPart)
		{
			// Get any text waiting in the stream and add a Content item to the document
			AddContent();
			// Now add the new item
			mDoc.Items.Add(aPart);
		}
		
		protected void AddContentTag (StringBuilder aText, string aTagName, string aContent)
		{
			// Keeps the marker apart from the preceding word, so "see" followed by a bold tag
			// becomes "see bold{...}"; a leading space on an empty buffer is trimmed later.
			if (!aText.ToString().EndsWith(" "))
			{
				aText.Append(" ");
			}
			aText.Append(aTagName + "{" + aContent + "}");
		}
		
		protected void AddContentTag (StringBuilder aText, string aTagName, BaseTag aTag)
		{
			AddContentTag(aText, aTagName, ChildrenToString(aTag, true));
		}

		protected string ChildrenToString (BaseTag aTag, bool aTextOnly)
		{
			StringBuilder buff = new StringBuilder();

			// Text and br are appended directly. With aTextOnly set, any other tag is flattened
			// into its children's text, so nested markup is dropped. Otherwise TagToContent may
			// add a marker, with recursion as the fallback.
			foreach (BaseTag iTag in aTag.Children)
			{
				if (TagToText(buff, iTag))
				{
					continue;
				}
				if (aTextOnly || !TagToContent(buff, iTag))
				{
					buff.Append(ChildrenToString(iTag, aTextOnly));
				}
			}
			return ProcessText(buff.ToString());
		}

		protected bool TagToText (StringBuilder aText, BaseTag aTag )
		{
			if (aTag is IntraWeb.HTML.Tags.Text)
			{
				var newTag = (IntraWeb.HTML.Tags.Text)aTag;
				aText.Append(newTag.Data);
			}
			else if (aTag is IntraWeb.HTML.Tags.Br)
			{
				aText.AppendLine();
			}
			else
			{
				return false;
			}
			return true;
		}
		
		protected bool TagToContent (StringBuilder aText, BaseTag aTag)
		{
			// First, is it just simple text? br, text, iliteral, etc?
			if (!TagToText(aText, aTag))
			{
				if (aTag is IntraWeb.HTML.Tags.A)
				{
					var newTag = (A) aTag;
					// The marker holds the plain link text, "|" and the href, e.g.
					// link{Home|index.html}.
					AddContentTag(aText, "link", ChildrenToString(newTag, true) + "|" + newTag.href);
				}
				else if (aTag is IntraWeb.HTML.Tags.B || aTag is IntraWeb.HTML.Tags.Strong)
				{
					AddContentTag(aText, "bold", aTag);
				}
				else if (aTag is IntraWeb.HTML.Tags.I)
				{
					AddContentTag(aText, "italic", aTag);
				}
				else
				{
					return false;
				}
			}
			return true;
		}
		
		protected void TagsToIWP (BaseTag aTag)
		{
			// Inline tags only add to mText; everything below becomes a separate part or is
			// recursed into.
			if (TagToContent(mText, aTag))
			{
				return;
			}

			// Otherwise, is it a special node tag?
			if (aTag is IntraWeb.HTML.Tags.Img)
			{
				var newTag = aTag as IntraWeb.HTML.Tags.Img;
				var img = new IntraWeb.IWP.IwpParts.Image() { Source = newTag.Src }; 
				AddPart(img);
			}
			else if (aTag is IntraWeb.HTML.Tags.HeaderTag) // just translate headings to Section Headers
			{
				var newTag = new IntraWeb.IWP.IwpParts.SectionHeader() { Title = ChildrenToString(aTag, true) };
				AddPart(newTag);
			}
			else if (aTag is IntraWeb.HTML.Tags.ListTag)
			{
				var oldTag = (IntraWeb.HTML.Tags.ListTag)aTag;
				var newTag = new IntraWeb.IWP.IwpParts.List() { Ordered = (oldTag is OL)};
				// The List part is added before its items are filled. Every child is cast to LI,
				// and each item keeps inline markup because aTextOnly is false.
				AddPart(newTag);
				foreach (LI iLi in oldTag.Children)
				{
					newTag.Items.Add(ChildrenToString(iLi, false));
				}
			}
			else
			{
				// Otherwise, treat its children recursively
				foreach (HTML.Tags.BaseTag iTag in aTag.Children)
				{
					TagsToIWP(iTag);
				}
			}
		}

		public IwpDoc ToDoc ()
		{
			// Each call starts a fresh IwpDoc. The final AddContent flushes the text left after
			// the last separate part.
			mDoc = new IwpDoc();
			TagsToIWP(mBody);
			AddContent();
			return mDoc;
		}

	}
}
