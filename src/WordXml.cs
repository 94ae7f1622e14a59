/*
 * Loads a flat word-processing package from a string and finds the paragraphs in the body of its
 * main document part. Classify only checks each paragraph. Convert sends each paragraph's text
 * pieces with their convert flags to Native.ConvertRuns, writes changed text back into the <w:t>
 * elements and returns the new XML together with the joined output and source text. Both return
 * null if the body contains anything other than paragraphs and section properties, if it does not
 * hold exactly n paragraphs, or if any paragraph holds an unmodelled element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace UzTranslit.Office
{
    // Flat word-processing package XML. Rewriting <w:t> element content
    // keeps the run structure intact.
    internal static class WordXml
    {
        const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        const string Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";

        public static XmlDocument Load(string package)
        {
            XmlDocument doc = new XmlDocument();
            // Whitespace in <w:t> content and between elements is kept exactly, so the collected
            // text matches the document and the output XML keeps its layout.
            doc.PreserveWhitespace = true;
            // With no resolver, external DTDs or entities referenced by the package are not
            // fetched.
            doc.XmlResolver = null;
            doc.LoadXml(package);
            return doc;
        }

        static XmlNode Body(XmlDocument doc)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("pkg", Pkg);
            ns.AddNamespace("w", W);
            // XPath needs explicit prefixes for namespaced names, hence the manager. This returns
            // null when the package has no /word/document.xml part or when its body is not at this
            // path.
            return doc.SelectSingleNode("/pkg:package/pkg:part[@pkg:name='/word/document.xml']/pkg:xmlData/w:document/w:body", ns);
        }

        // Body paragraphs in document order; null when the body holds unknown
        // block content (tables, content controls, ...) we dare not rewrite.
        static List<XmlElement> Paragraphs(XmlDocument doc)
        {
            XmlNode body = Body(doc);
            if (body == null) return null;
            var list = new List<XmlElement>();
            foreach (XmlNode child in body.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element) continue;
                // A body-level sectPr holds section properties and no text, so it is skipped
                // rather than rejected.
                if (child.NamespaceURI == W && child.LocalName == "sectPr") continue;
                // Any other element, such as a table or an element from a foreign namespace,
                // rejects the whole body.
                if (child.NamespaceURI != W || child.LocalName != "p") return null;
                list.Add((XmlElement)child);
            }
            return list;
        }

        // Classifies paragraphs without modifying them (preview).
        public static bool[] Classify(XmlDocument doc, int n)
        {
            var paragraphs = Paragraphs(doc);
            // n is the caller's paragraph count. A different count means the XML and the caller
            // disagree about paragraphs, so null is returned.
            if (paragraphs == null || paragraphs.Count != n) return null;
            var result = new bool[n];
            for (int i = 0; i < n; i++)
                result[i] = Collect(paragraphs[i], null, null, null);
            return result;
        }

        // Converts the document in place; returns the new package XML plus
        // the paragraph-joined output and source text.
        public static string Convert(XmlDocument doc, int n, Mode mode, out string text, out string source)
        {
            text = null;
            source = null;
            var paragraphs = Paragraphs(doc);
            if (paragraphs == null || paragraphs.Count != n) return null;

            var sbT = new StringBuilder();
            var sbS = new StringBuilder();
            for (int i = 0; i < n; i++)
            {
                var texts = new List<string>();
                var conv = new List<bool>();
                var nodes = new List<XmlElement>();
                // texts, conv and nodes stay aligned by index. A null node marks a tab or break
                // piece that has no element of its own.
                if (!Collect(paragraphs[i], texts, conv, nodes))
                    return null;
                if (texts.Count > 0)
                {
                    // The paragraph's pieces go in together with their flags. The results are
                    // matched back to the pieces by index k.
                    string[] result = Native.ConvertRuns(texts.ToArray(), conv.ToArray(), mode.To, mode.Alphabet);
                    if (result == null) return null;
                    for (int k = 0; k < result.Length; k++)
                    {
                        if (nodes[k] != null)
                        {
                            // Unchanged pieces are left alone, so their elements and attributes
                            // are not touched.
                            if (result[k] != texts[k])
                            {
                                nodes[k].InnerText = result[k];
                                XmlAttribute space = doc.CreateAttribute("xml", "space", "http://www.w3.org/XML/1998/namespace");
                                space.Value = "preserve";
                                // xml:space="preserve" keeps leading and trailing spaces of the
                                // new text. SetNamedItem replaces any existing xml:space
                                // attribute.
                                nodes[k].Attributes.SetNamedItem(space);
                            }
                        }
                        else if (result[k] != texts[k])
                        {
                            // Tab and break pieces have no element to write into, so any change to
                            // them cannot be stored and the whole conversion is abandoned.
                            return null; // structural text must never change
                        }
                        sbT.Append(result[k]);
                        sbS.Append(texts[k]);
                    }
                }
                // Paragraphs are joined with '\r' and there is none after the last; for example,
                // "a", "b" and "c" give "a\rb\rc".
                if (i < n - 1)
                {
                    sbT.Append('\r');
                    sbS.Append('\r');
                }
            }
            text = sbT.ToString();
            source = sbS.ToString();
            // doc has been changed in place. A null return from a later paragraph therefore still
            // leaves earlier paragraphs rewritten in doc.
            return doc.OuterXml;
        }

        // Depth-first; <w:t> pieces (and tab/break marks) plus a convert flag.
        // Proofing marks are transparent. Any unmodelled element is unsafe.
        static bool Collect(XmlElement p, List<string> texts, List<bool> conv, List<XmlElement> nodes)
        {
            foreach (XmlNode child in p.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element) continue;
                if (child.NamespaceURI != W) return false;
                switch (child.LocalName)
                {
                    case "proofErr":
                        break;
                    case "pPr":
                        XmlElement pr = (XmlElement)child;
                        // GetElementsByTagName searches all descendants, so list numbering or
                        // section properties anywhere inside pPr make the paragraph unsafe.
                        if (pr.GetElementsByTagName("numPr", W).Count > 0 ||
                            pr.GetElementsByTagName("sectPr", W).Count > 0)
                            return false;
                        break;
                    case "r":
                        foreach (XmlNode c in child.ChildNodes)
                        {
                            if (c.NodeType != XmlNodeType.Element) continue;
                            if (c.NamespaceURI != W) return false;
                            switch (c.LocalName)
                            {
                                // A rendered-page-break hint carries no text and is skipped.
                                case "lastRenderedPageBreak":
                                    break;
                                case "rPr":
                                    // hidden text is unsafe
                                    if (((XmlElement)c).GetElementsByTagName("vanish", W).Count > 0)
                                        return false;
                                    break;
                                case "t":
                                    Add(texts, conv, nodes, c.InnerText, true, (XmlElement)c);
                                    break;
                                case "tab":
                                    // A tab counts as the convertible text "\t" but has no
                                    // element, so it must come back unchanged.
                                    Add(texts, conv, nodes, "\t", true, null);
                                    break;
                                case "br":
                                case "cr":
                                    // A w:br or w:cr becomes a single U+000B piece that is flagged
                                    // not to convert.
                                    Add(texts, conv, nodes, "\u000b", false, null);
                                    break;
                                default:
                                    return false;
                            }
                        }
                        break;
                    default:
                        // Any other paragraph child, such as a hyperlink, bookmark or field, makes
                        // the whole paragraph unsafe.
                        return false;
                }
            }
            return true;
        }

        static void Add(List<string> texts, List<bool> conv, List<XmlElement> nodes, string t, bool c, XmlElement n)
        {
            // A null texts list means validation only; conv and nodes are not touched then.
            if (texts == null) return;
            texts.Add(t);
            conv.Add(c);
            nodes.Add(n);
        }
    }
}
