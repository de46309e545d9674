using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;

namespace Caltatec.SPGenerator
{
/// <summary>
/// Abstract Engine
/// </summary>
	public abstract class AbstractEngine
	{
		/// <summary>
		/// Add Attribute to Xml File
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="node"></param>
		/// <param name="name"></param>
		/// <param name="val"></param>
		public void AddAttribute(XmlDocument doc, XmlNode node, string name, string val)
		{
			XmlAttribute xmlAttribute;
			xmlAttribute = doc.CreateAttribute(name);
			xmlAttribute.InnerText = val;
			node.Attributes.Append(xmlAttribute);
		}

		/// <summary>
		/// add node to xml file
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="root"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public XmlNode AddNode(XmlDocument doc, XmlNode root, string name)
		{
			XmlNode node;
			node = doc.CreateNode(XmlNodeType.Element, name, null);
			root.AppendChild(node);
			return node;
		}

		/// <summary>
		/// Transform
		/// </summary>
		/// <param name="data"></param>
		/// <param name="xsltFile"></param>
		/// <param name="resFile"></param>
		/// <param name="isAppend"></param>
		public void Transform(string data, string xsltFile, string resFile, bool isAppend)
		{
			XPathDocument myXPathDoc;
			XslCompiledTransform myXslTransform;
			XsltSettings settings = new XsltSettings();  
			
			StringReader stringReader = new StringReader(data);
			myXPathDoc = new XPathDocument(stringReader);
			myXslTransform = new XslCompiledTransform();
			// Script blocks are enabled because the templates may hold embedded script; loading
			// such a template without this setting fails.
			settings.EnableScript = true;
			myXslTransform.Load(xsltFile, settings, new XmlUrlResolver());  

			// When isAppend is true the output is added to the end of an existing file, which is
			// how several tables end up in one script.
			using (StreamWriter sw = new StreamWriter(resFile, isAppend))
			{
				myXslTransform.Transform(myXPathDoc, null, sw); 
				sw.Close();
			}	
		}
	}
}
