/*
 * Mirrors an XmlDocument into a TreeView: LoadDoc2View roots the tree at the document element's
 * first child, and LoadChildNodes recurses through child elements, adding one tree node each and
 * letting LoadNode set its caption and, for logical nodes, the operator icon.
 */
using System.Windows.Forms;
using System.Xml;

namespace Veldaren.VisualRegExp
{
	/// <summary>
	/// Xml treezer loads the nodes of an xml document into a tree view.
	/// </summary>
	 
	internal sealed class XmlTreezer
	{
		private TreeView  mainTree = null;
		private XmlDocument xmlDoc = null;
		private ImageList  imgList = null;

		internal XmlTreezer(TreeView mainTree, XmlDocument xmlDoc , ImageList imgList )
		{
			this.mainTree = mainTree ;
			this.imgList = imgList;
			this.xmlDoc   = xmlDoc ;
		}


		internal void LoadDoc2View( )
		{
			TreeNode nd = new TreeNode();
			mainTree.Nodes.Add( nd) ;
            // The document element's first child must exist and be an element, or the cast fails.
            XmlElement  xElem = (XmlElement ) xmlDoc.DocumentElement.FirstChild ;
			LoadNode(xElem, nd );
			LoadChildNodes(xElem, nd );
		}

		internal void LoadChildNodes(XmlElement xElem, TreeNode treeNode )
		{
			TreeNode nd2;
			// Every child is cast to XmlElement, so text or comment children throw.
			foreach(XmlElement varXe in xElem.ChildNodes )
			{
				nd2 = new TreeNode();
				// The node is added even when LoadNode skips the element, so it stays blank.
				treeNode.Nodes.Add( nd2 );
				LoadNode(varXe, nd2  );
				
				if ( varXe.ChildNodes != null && varXe.ChildNodes.Count >0 )
				{
					LoadChildNodes(varXe, nd2 );
				}
			}
		}
		internal void LoadNode(XmlElement xElem, TreeNode treeNode )
		{
			if ( xElem.Name != TreeXmlizer.sNodeName ) return ;

			string strNodeType = xElem.GetAttribute(TreeXmlizer.sType);
			if(strNodeType == TreeNodeType.Logical.ToString() )
			{
				string strLogical = xElem.GetAttribute(TreeXmlizer.sValue);
				if(strLogical != null)
				{strLogical = string.IsInterned(strLogical) ;
				 switch(strLogical )
					{
					 case "And":
						treeNode.ImageIndex = 0;
						treeNode.SelectedImageIndex= 0;
  						break;
       
					 case "Not":
						treeNode.ImageIndex = 1;
						treeNode.SelectedImageIndex = 1;
						break;
  
					case "Or" : 
						treeNode.ImageIndex = 2;
						treeNode.SelectedImageIndex=2;
						break;
  
					case "Near" :
						treeNode.ImageIndex = 3;
						treeNode.SelectedImageIndex=3;
						break;
					}
				}
			}
			treeNode.Text = xElem.GetAttribute(TreeXmlizer.sScrName );
		}
	}

}
