/*
 * Mirrors a TreeView in an XmlDocument whose root element holds one TreeNode element per tree
 * node, nested the same way. Nodes are addressed by dotted index paths that ResolvePath builds
 * from TreeNode.Index values. Path2Array splits such a path, and ResolveParent walks XML children
 * by those indexes, so XML child order must follow the tree's node order. Each element carries
 * Type, Value and ScreenName attributes, and Term reads the first two to build the regex.
 */
using System;
using System.Xml;               //XmlDocument..etc
using System.Xml.XPath;         //XPathExpression  
using System.Windows.Forms;     //TreeView

namespace Veldaren.VisualRegExp
{
	internal sealed class TreeXmlizer
	{
        internal static readonly string docNodeName = "Document_RegExp";
        internal static readonly string dIgnoreCase = "IgnoreCase";
        internal static readonly string dAdvXChars = "AdvXChars";


        internal static readonly string sNodeName = "TreeNode";
        internal static readonly string reNodeName = "regExpNode";
        internal static readonly string sType = "Type";
        internal static readonly string sValue = "Value";
        internal static readonly string sPath = "xPath";
        internal static readonly string sScrName = "ScreenName";
        private TreeView mainTree = null;
		private XmlDocument xmlDoc = null;

		/// <summary>
		/// Starts an empty document holding only the root element; the second constructor wraps an
		/// existing document as is.
		/// </summary>
		internal TreeXmlizer(TreeView mainTree)
		{
			this.mainTree = mainTree;
            this.xmlDoc = new XmlDocument();
            this.xmlDoc.AppendChild(this.xmlDoc.CreateElement(docNodeName));
		}

        internal TreeXmlizer(TreeView mainTree, XmlDocument xmlDoc)
        {
            this.mainTree = mainTree;
            this.xmlDoc = xmlDoc;
        }

        #region TreeXmlizer tasks

        internal void MoveBranch(string oldPath, string newPath)
        {
        }

        internal void MoveElement(string oldPath, string newPath)
        {
        }


        /// <summary>
        /// The new element takes the position given by the last index of xPath: the node at pos - 1
        /// is looked up, and the new element is inserted after it. For pos 0, the XmlNodeList
        /// indexer returns null and InsertAfter puts the node first. For "0.2.3", the element lands
        /// after child 2, at index 3.
        /// </summary>
        internal XmlElement InsertNewElement(string xPath, TreeNodeType xType, LogicalNodeType lType, string data, string screenName)
        {
            XmlElement parent = this.ResolveParent(xPath);
            string value = String.Empty;
            //
            if (xType == TreeNodeType.Logical)
                value = lType.ToString();
            else
                value = data;
            //
            XmlElement tNode = xmlDoc.CreateElement(sNodeName);
            tNode.SetAttribute(sType, xType.ToString());
            tNode.SetAttribute(sValue, value);
            //Aditional attributes.
            tNode.SetAttribute(sScrName, screenName);
            //insert before selected tNode.
            int[] pathArray = TreeXmlizer.Path2Array(xPath);
            int pos = pathArray[pathArray.Length - 1];
            XmlElement sibling = (XmlElement)parent.ChildNodes[pos - 1];
            parent.InsertAfter(tNode, sibling);
            return tNode;
        }

        internal void RemoveElement(string xPath)
        {
            //Remove from XmlDocument
            XmlElement parent = this.ResolveParent(xPath);
            int[] pathArray = TreeXmlizer.Path2Array(xPath);
            int pos = pathArray[pathArray.Length - 1];
            // Removing the element also removes its whole subtree, matching deletion of a tree
            // branch.
            XmlElement elem = (XmlElement)parent.ChildNodes[pos];
            parent.RemoveChild(elem);
        }

        #endregion

        #region Utilies
        /// <summary>
        /// Walks from the root through every index except the last. For "0.2.1" it goes from the
        /// root to child 0, then to that element's child 2, and returns it; a one-part path returns
        /// the root itself.
        /// </summary>
        internal System.Xml.XmlElement ResolveParent(string xPath)
        {
            XmlElement xElem = null;
            //Set root element
            xElem = this.xmlDoc.DocumentElement;
            int[] pathArray = TreeXmlizer.Path2Array(xPath);
            if (pathArray.Length == 1)
                return xElem;
            else
                if (pathArray.Length > 1)
                {   //Parent of node selected
                    for (int i = 0; i < pathArray.Length - 1; i++)
                    {
                        xElem = (XmlElement)xElem.ChildNodes[pathArray[i]];
                    }
                }
            return xElem;
        }

        internal XmlElement ResolveElement(string xPath)
        {
            XmlElement wanted = null;
            XmlElement parent = this.ResolveParent(xPath);
            int[] pathArray = TreeXmlizer.Path2Array(xPath);
            int pos = pathArray[pathArray.Length - 1];
            wanted = (XmlElement)parent.ChildNodes[pos];
            return wanted;
        }

        //Static servers
        internal static int[] Path2Array(string xPath)
        {
            string[] sParths = xPath.Split(new char[] { '.' });
            int[] iPaths = new int[sParths.Length];
            int c = 0;
            foreach (string sPath in sParths)
            {
                iPaths[c] = int.Parse(sPath);
                c++;
            }
            return iPaths;
        }

        
        //Evaluate path of existing node
        //Based on indexes
        internal static string ResolvePath(TreeNode xNode)
        {
            string Path = string.Empty;
            while (xNode.Parent != null)
            {
                string val = "." + xNode.Index;
                Path = val + Path;
                xNode = xNode.Parent;
            }
            Path = xNode.Index + Path;
            return Path;
        }

        //Remove all from the document.
        internal void RemoveAll()
        {
            this.xmlDoc = null;
            GC.Collect();
            this.xmlDoc = new XmlDocument();
            this.xmlDoc.AppendChild(this.xmlDoc.CreateElement(docNodeName));
        }
        #endregion
        #region Properties

        internal XmlDocument Document
        {
            get
            {
                return this.xmlDoc;
            }            
        }
        #endregion

    }
}
