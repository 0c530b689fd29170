using System;
using System.Windows.Forms;
using System.Drawing;

using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace Veldaren.VisualRegExp
{
	/// <summary>
	/// Summary description for VisualRegExp.
	/// </summary>
	public class VisualRegExpMaker : System.Windows.Forms.Form, IRegExpMgr
	{
		private System.Windows.Forms.Button btnExpr;
		private System.Windows.Forms.GroupBox grpAdd;
		private System.Windows.Forms.GroupBox grpDel;
		private System.Windows.Forms.Button btnAnd;
		private System.Windows.Forms.GroupBox grpInsert;
		private System.Windows.Forms.Button btnNot;
		private System.Windows.Forms.Button btnOr;
		private System.Windows.Forms.Button btnNear;
		private System.Windows.Forms.Button btnBranch;
		private System.Windows.Forms.Button btnAll;
		private System.Windows.Forms.TreeView mainTree;
		private System.Windows.Forms.ImageList imgLocicals;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnChange;
		private System.Windows.Forms.Button btnLine;
		private System.Windows.Forms.Button btnAdvanced;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPreview;


		private bool		checkExit=true;
		private bool		accepted=true;
		private string		xmlString = String.Empty;
		private string		regExpString = String.Empty;

		private AdvancedSetsForm	advForm=null;
		private TreeXmlizer			treeXmlz=null;

		private ToolTip			toolTip=null;
		
		public VisualRegExpMaker()
		{
			InitializeComponent();
			advForm = new AdvancedSetsForm();
			
			toolTip = new ToolTip( this.components );
			this.SetAllTheToolTips();
		}

		private void SetAllTheToolTips()
		{
			toolTip.SetToolTip(this.btnAdvanced,
				ToolTipText.btnAdv);
			toolTip.SetToolTip(this.btnAll,
				ToolTipText.btnAll);
			toolTip.SetToolTip(this.btnAnd,
				ToolTipText.btnAnd);
			toolTip.SetToolTip(this.btnBranch,
				ToolTipText.btnBranch);
			toolTip.SetToolTip(this.btnChange,
				ToolTipText.btnChange);
			toolTip.SetToolTip(this.btnExpr,
				ToolTipText.btnExpr);
			toolTip.SetToolTip(this.btnNear,
				ToolTipText.btnNear);
			toolTip.SetToolTip(this.btnNot,
				ToolTipText.btnNot);
			toolTip.SetToolTip(this.btnOr,
				ToolTipText.btnOr);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				advForm.Dispose();
			}
			base.Dispose( disposing );
		}

		public static void	WriteXml2Disk(string data, string fileName)
		{
			// The data is parsed again with LoadXml, so malformed input throws before anything is
			// written to the file. Output is ASCII, indented by 4 spaces.
			XmlTextWriter	txtWriter=new XmlTextWriter(fileName, System.Text.Encoding.ASCII);
			txtWriter.Formatting	= System.Xml.Formatting.Indented;
			txtWriter.Indentation	= 4;
			
			XmlDocument	xDoc=new XmlDocument();
			try
			{
				xDoc.LoadXml(data);
				xDoc.WriteTo(txtWriter);

				txtWriter.Flush();
			}
			finally
			{
				// The file is closed even when the data cannot be parsed or written.
				txtWriter.Close();
			}

			txtWriter=null;
			xDoc=null;
		}

		private void VisualRegExpMaker_Load(object sender, System.EventArgs e)
		{
			// Read string of xml data from storage
			// and load it to tree

			if(this.xmlString!=String.Empty)
			{
				System.Xml.XmlDocument	xDoc=new XmlDocument();
				xDoc.LoadXml(this.xmlString);

				XmlTreezer	tNodeCollector=new XmlTreezer(mainTree,xDoc,imgLocicals);
				// A tree saved empty has no term to load
				if(xDoc.DocumentElement.HasChildNodes)
					tNodeCollector.LoadDoc2View();

				// Create a worker around these xml tree structure
				treeXmlz	= new TreeXmlizer(mainTree,xDoc);
			
				// Set up advanced settings
				
				// Set up IgnoreCase property
				string	val=this.treeXmlz.Document.DocumentElement.GetAttribute(TreeXmlizer.dIgnoreCase);
				// Only the exact text "True" turns the option on. A missing attribute reads as
				// empty and gives false.
				this.advForm.IgnoreCase=val==true.ToString()? true : false;

				// Set up AdvChars property
				val=this.treeXmlz.Document.DocumentElement.GetAttribute(TreeXmlizer.dAdvXChars);
				this.advForm.AppendSpecialChars=val==true.ToString()?true:false;
			}
			else
			{
				// Initialize a new from clean state
				treeXmlz		= new TreeXmlizer(mainTree);
			}

			UpdatePreview();
		}

		// This is method giving you abilitiy to insert logical vs expressions
		// it's twice duplicated code; 
		// one here for inserting from main tree and
		// another in InRangeMaker.cs dialog manager
		private void ActInserting(string xPath, 
			TreeNodeType nType, 
			LogicalNodeType lType, 
			string nData, string screenName, TreeNode pNode)
		{
			// Insert node into xml tree structure
			XmlElement		xElem=null;
			// The new tree node goes at the last index of xPath under pNode, so it sits where the
			// XML element was placed. For "1.0.2" that is index 2.
			xElem		=	treeXmlz.InsertNewElement(xPath, nType, lType, nData, screenName);
			
			// Insert node into main tree
			TreeNode		tNode = new TreeNode();
			XmlTreezer		tNodeCollector=new XmlTreezer(null,this.treeXmlz.Document,imgLocicals);
			tNodeCollector.LoadNode(xElem,tNode);

			// find index in result xml of new tree node
			int []		ind = TreeXmlizer.Path2Array(xPath);
			int			iEof = ind[ind.Length-1];
		
			if(pNode!=null)
				pNode.Nodes.Insert(iEof, tNode);	// Insert in middle
			else	
				mainTree.Nodes.Insert(iEof, tNode);	// Insert to root
		}


		/// <summary>
		/// Works out where a new term goes, relative to the selected node. With nothing selected
		/// every output keeps its default (position 0, no parent, no child), so the term is added
		/// at the root.
		/// </summary>
		private void FindBestPlan(TreeNodeType nType,
			out int cPos,
			out TreeNode pNode, 
			out System.Xml.XmlElement pElem,
			out TreeNode chNode,
			out System.Xml.XmlElement chElem)
		{
			// Outputs are set first so that every early return leaves them defined.
			cPos=0;
			pNode=null;
			chNode=null;
			pElem=null;
			chElem=null;

			TreeNode	tNode=mainTree.SelectedNode;

			// 1. Resolve path to node and corresponded Xml element
			string	xPath=null;
			if(tNode!=null)
				xPath=TreeXmlizer.ResolvePath(tNode);
			XmlElement	xElement=null;
			if(tNode!=null)
				xElement  =  this.treeXmlz.ResolveElement(xPath);
			else
				xElement  =  this.treeXmlz.Document.DocumentElement;// default point of dock

			// 3. Take information about context Xml element
			string	ndType=xElement.GetAttribute(TreeXmlizer.sType);

			if(tNode==null)
				// We have no listed the following situation
				return;


			// 1.  Process [Text] and going to insert [Text]
			if(ndType==(TreeNodeType.Text).ToString() && nType==TreeNodeType.Text)		
			{
				
				// Text after text: the new term becomes the next sibling. A selected path ending
				// in 2 gives position 3.
				pElem	= (XmlElement)xElement.ParentNode;
				pNode	= tNode.Parent;
				int	[]	indexes=TreeXmlizer.Path2Array(xPath);
				int		eofPos=indexes[indexes.Length-1];
				eofPos++;
				cPos	= eofPos;

				return;
			}
		
			// 2.  Process [Logical] and going to insert [Text]
			if(ndType==(TreeNodeType.Logical).ToString() && nType==TreeNodeType.Text)	
			{
				
				// Text under a logical term goes first among its children.
				pElem	= xElement;
				pNode	= tNode;
				cPos	= 0;		//  insert into the head of child nodes

				return;
			}


			// 3.  Process [Text] and going to insert [Logical]
			if(ndType==(TreeNodeType.Text).ToString() && nType==TreeNodeType.Logical)	
			{
				

				cPos	= -1;		// Signal that we move element
				
				// When a logical term is inserted on an existing node, that node is detached from
				// both the tree and the XML here. The new term takes its index, and
				// InsertNode2_Xml_n_Tree hangs the detached node back on as its child.
				chElem	= xElement;
				chNode	= tNode;

				cPos	= tNode.Index;
				pNode	= tNode.Parent;
				pElem	= (XmlElement)xElement.ParentNode;

				// Both removals are needed so that the view and the XML keep the same shape.
				tNode.Remove();
				pElem.RemoveChild(xElement);

				return;
			}
			
			// 4.  Process [Logical] and going to insert [Logical]
			if(ndType==(TreeNodeType.Logical).ToString() && nType==TreeNodeType.Logical)	
			{
				
				cPos	= -1;		// Signal that we move element

				chElem	= xElement;
				chNode	= tNode;

				cPos	= tNode.Index;
				pNode	= tNode.Parent;
				pElem	= (XmlElement)xElement.ParentNode;

				tNode.Remove();
				pElem.RemoveChild(xElement);

				return;
			}
		}


		private void InsertNode2_Xml_n_Tree(TreeNodeType nType,
			int ePos,
			LogicalNodeType lType,
			string nData, string screenName,
			TreeNode pNode, 
			TreeNode chNode,
			System.Xml.XmlElement pElem,
			System.Xml.XmlElement chElem)
		{

			XmlElement	iElem=null;		// new inserted element
			// A negative position is treated as 0.
			ePos	=	ePos<0? 0: ePos;	// Calculate index after which insertion will be done

			// Compute path to currwnt tree node
			string	xPath=pNode!=null ? 
				TreeXmlizer.ResolvePath(pNode) + "." + ePos : string.Empty + ePos;

			// .1 													-- xml actions
			// Insert new xml element because of all case 1 - 4 
			// we uses the new element
			iElem=	treeXmlz.InsertNewElement(xPath,nType,lType,nData,screenName);

			// Now we fill data for newly created tree node 	
			TreeNode  tNode = new TreeNode();
			XmlTreezer	nodeCollector=new XmlTreezer(null,this.treeXmlz.Document,imgLocicals);
			nodeCollector.LoadNode(iElem,tNode);

			// .2 													-- tree actions
			// Insert new tree node into current tree
			if(pNode!=null)
				pNode.Nodes.Insert(ePos, tNode);	// Insert in parental node
			else	
				mainTree.Nodes.Insert(ePos, tNode);	// Insert to root


			// Now we must hang up stepsons object rounds (in case where we move logicals)
			if(chNode!=null && chElem!=null)
			{
				// Inside xml hang up
				iElem.AppendChild(chElem);		
				// The detached child was removed from its old parent in FindBestPlan, so it can be
				// appended under the new term. The XML and the tree get the same child.
				tNode.Nodes.Add(chNode);		// Inside tree node hang up
			}
		}



		private void UpdatePreview()
		{
			string		rExpr=String.Empty;
			// The preview uses the advanced settings the pattern will be saved with.
			RegExpGenerator.AdvChars=advForm.AppendSpecialChars;
			RegExpGenerator.IgnoreCase=advForm.IgnoreCase;
			rExpr=RegExpGenerator.GenerateRegExp(treeXmlz.Document);
			// The preview is a single-line box, so control characters are shown as escapes. A
			// newline in the pattern shows as \n.
			rExpr=rExpr.Replace("\r", "\\r");
			rExpr=rExpr.Replace("\n", "\\n");
			rExpr=rExpr.Replace("\t", "\\t");
			this.txtPreview.Text=rExpr;
		}

		private void btnExpr_Click(object sender, System.EventArgs e)
		{
			bool	rangeOnly=false;
			TreeNode tNode=null;
					
			// 1. Resolve path to node and corresponded Xml element
			tNode=	mainTree.SelectedNode;
			if(tNode!=null)
			{
				string xPath=TreeXmlizer.ResolvePath(tNode);
				XmlElement	thisElem  =  this.treeXmlz.ResolveElement(xPath);
				XmlElement	parent	=(XmlElement)thisElem.ParentNode;

				// Under a Not, or on a Not itself, the word window allows ranges only.
				if(thisElem.GetAttribute(TreeXmlizer.sValue)==LogicalNodeType.Not.ToString())
					rangeOnly=true;
				if(parent!=this.treeXmlz.Document.DocumentElement)
					if(parent.GetAttribute(TreeXmlizer.sValue)==LogicalNodeType.Not.ToString())
						rangeOnly=true;
			}
			
			// 2. Create and run text word maker window
			RegExpWordWindow	inRange=new RegExpWordWindow();
			inRange.RangeOnlyMode=rangeOnly;
			inRange.LoadEmptyElement(null);
			inRange.ShowDialog(this);
			if(inRange.Accepted)
			{
				// 3. Resolve - where to paste inserted element
				int			corrPos=-1;
				TreeNode	pNode=null, chNode=null;
				XmlElement	pElem=null, chElem=null;	// it's new element & it's parent

				FindBestPlan(TreeNodeType.Text, out corrPos , 
					out pNode, out pElem, 
					out chNode, out chElem);
			
				// 4. Inserting element
				this.InsertNode2_Xml_n_Tree(TreeNodeType.Text,corrPos,
					LogicalNodeType.Not, inRange.Data, inRange.ScreenName, pNode,chNode,pElem,chElem);
			}
			inRange.Dispose();

			// 5.  Select current tree view
			this.mainTree.Focus();
			this.UpdatePreview();
		}

		private void btnAnd_Click(object sender, System.EventArgs e)
		{
			// 1. Resolve - where to paste inserted element
			int			corrPos=-1;
			TreeNode	pNode=null, chNode=null;
			XmlElement	pElem=null, chElem=null;	

			FindBestPlan(TreeNodeType.Logical, out corrPos , 
				out pNode, out pElem, 
				out chNode, out chElem);
			
			// 2. Inserting element
			this.InsertNode2_Xml_n_Tree(TreeNodeType.Logical,corrPos,
				LogicalNodeType.And,string.Empty, LogicalNodeType.And.ToString(), pNode,chNode,pElem,chElem);

			// 3.  Select current tree view
			this.mainTree.Focus();
			this.UpdatePreview();
		}

		private void btnNot_Click(object sender, System.EventArgs e)
		{
			// 1. Resolve - where to paste inserted element
			int			corrPos=-1;
			TreeNode	pNode=null, chNode=null;
			XmlElement	pElem=null, chElem=null;	

			FindBestPlan(TreeNodeType.Logical, out corrPos , 
				out pNode, out pElem, 
				out chNode, out chElem);
			
			// 2. Inserting element
			this.InsertNode2_Xml_n_Tree(TreeNodeType.Logical,corrPos,
				LogicalNodeType.Not,string.Empty, LogicalNodeType.Not.ToString(), pNode,chNode,pElem,chElem);

			// 3.  Select current tree view
			this.mainTree.Focus();
			this.UpdatePreview();
		}

		private void btnOr_Click(object sender, System.EventArgs e)
		{
			// 1. Resolve - where to paste inserted element
			int			corrPos=-1;
			TreeNode	pNode=null, chNode=null;
			XmlElement	pElem=null, chElem=null;	

			FindBestPlan(TreeNodeType.Logical, out corrPos , 
				out pNode, out pElem, 
				out chNode, out chElem);
			
			// 2. Inserting element
			this.InsertNode2_Xml_n_Tree(TreeNodeType.Logical,corrPos,
				LogicalNodeType.Or,string.Empty, LogicalNodeType.Or.ToString(), pNode,chNode,pElem,chElem);

			// 3.  Select current tree view
			this.mainTree.Focus();
			this.UpdatePreview();
		}

		private void btnNear_Click(object sender, System.EventArgs e)
		{
			// 1. Resolve - where to paste inserted element
			int			corrPos=-1;
			TreeNode	pNode=null, chNode=null;
			XmlElement	pElem=null, chElem=null;	

			FindBestPlan(TreeNodeType.Logical, out corrPos , 
				out pNode, out pElem, 
				out chNode, out chElem);
			
			// 2. Inserting element
			this.InsertNode2_Xml_n_Tree(TreeNodeType.Logical,corrPos,
				LogicalNodeType.Near,string.Empty, LogicalNodeType.Near.ToString(), pNode,chNode,pElem,chElem);

			// 3.  Select current tree view
			this.mainTree.Focus();
			this.UpdatePreview();
		}

		private void btnLine_Click(object sender, System.EventArgs e)
		{
			this.mainTree.Focus();
		}

		private void btnBranch_Click(object sender, System.EventArgs e)
		{
			this.mainTree.Focus();
			TreeNode	tNode=this.mainTree.SelectedNode;
			if(tNode!=null)
			{
				// Selection moves to the parent before the node goes away.
				this.mainTree.SelectedNode  = tNode.Parent;
				// The path must be resolved while the node is still attached, because it is built
				// from the node's position.
				string	xPath=TreeXmlizer.ResolvePath(tNode);
				this.treeXmlz.RemoveElement(xPath);
				tNode.Remove();
				
			}
			this.mainTree.Focus();
			this.UpdatePreview();
		}

		private void btnAll_Click(object sender, System.EventArgs e)
		{
			// The tree and the XML are cleared together to keep them in step.
			this.mainTree.Nodes.Clear();
			this.treeXmlz.RemoveAll();
			this.mainTree.Focus();
			this.UpdatePreview();
		}

		private void btnChange_Click(object sender, System.EventArgs e)
		{
			// With nothing selected there is no term to change
			if(this.mainTree.SelectedNode!=null)
				this.ProcessNodeChanging();
			this.UpdatePreview();
		}

		// Change the selected term: a text term is edited in the word window,
		// a logical term is switched over to the next logical kind
		private void ProcessNodeChanging()
		{
			TreeNode	tNode=mainTree.SelectedNode;
			string		xPath=TreeXmlizer.ResolvePath(tNode);
			XmlElement	xElement=this.treeXmlz.ResolveElement(xPath);
			string		ndType=xElement.GetAttribute(TreeXmlizer.sType);

			// Context node is [Text]
			if(ndType==(TreeNodeType.Text).ToString())
			{
				string	nldata=xElement.GetAttribute(TreeXmlizer.sValue);
				WType	word=(WType)ReSerializator.DeSerialize(nldata);

				// Under the [Not] parent only ranges are allowed
				bool		rangeOnly=false;
				XmlElement	parent=(XmlElement)xElement.ParentNode;
				// The root element is not a Not term, so a term directly under it is not limited
				// to ranges.
				if(parent!=null && parent!=this.treeXmlz.Document.DocumentElement)
				{
					string	pValue=parent.GetAttribute(TreeXmlizer.sValue);
					if(pValue==LogicalNodeType.Not.ToString())
						rangeOnly=true;
				}

				RegExpWordWindow	inRange=new RegExpWordWindow();
				inRange.RangeOnlyMode=rangeOnly;
				inRange.LoadElement(word);
				inRange.ShowDialog(this);
				if(inRange.Accepted)
				{
					xElement.SetAttribute(TreeXmlizer.sScrName, inRange.ScreenName);
					xElement.SetAttribute(TreeXmlizer.sValue, inRange.Data);
					tNode.Text=inRange.ScreenName;
				}
				inRange.Dispose();
			}
			// Context node is [Logical]
			else if(ndType==(TreeNodeType.Logical).ToString())
			{
				// Repeated changes cycle the kinds: And becomes Or, Near becomes And, and Not
				// becomes Near. Or becomes Not only when it has at most one child and that child
				// is a text term holding a wXList or wXRange; otherwise Or becomes Near.
				string	lValue=xElement.GetAttribute(TreeXmlizer.sValue);
				switch(lValue)
				{
					case "And":
						LNodeSwitcher.Switch2Or(tNode, xElement);
						break;

					case "Near":
						LNodeSwitcher.Switch2And(tNode, xElement);
						break;

					case "Not":
						LNodeSwitcher.Switch2Near(tNode, xElement);
						break;

					case "Or":
						bool	toNear=true;
						if(xElement.ChildNodes.Count<=1)
						{
							// [Not] negates only [wXRange] or [wXList]
							XmlElement	child=(XmlElement)xElement.FirstChild;
							if(child!=null && child.GetAttribute(TreeXmlizer.sType)==(TreeNodeType.Text).ToString())
							{
								string	chData=child.GetAttribute(TreeXmlizer.sValue);
								object	realType=ReSerializator.DeSerialize(chData);
								if(realType is wXList || realType is wXRange)
								{
									LNodeSwitcher.Switch2Not(tNode, xElement);
									toNear=false;
								}
							}
						}
						else
						{
							LNodeSwitcher.Switch2Near(tNode, xElement);
							toNear=false;
						}
						if(toNear)
							LNodeSwitcher.Switch2Near(tNode, xElement);
						break;
				}
			}

			this.mainTree.Focus();
		}

		#region WinFormsDesigner
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VisualRegExpMaker));
			this.btnExpr = new System.Windows.Forms.Button();
			this.grpAdd = new System.Windows.Forms.GroupBox();
			this.grpInsert = new System.Windows.Forms.GroupBox();
			this.btnNear = new System.Windows.Forms.Button();
			this.btnOr = new System.Windows.Forms.Button();
			this.btnNot = new System.Windows.Forms.Button();
			this.btnAnd = new System.Windows.Forms.Button();
			this.grpDel = new System.Windows.Forms.GroupBox();
			this.btnBranch = new System.Windows.Forms.Button();
			this.btnAll = new System.Windows.Forms.Button();
			this.mainTree = new System.Windows.Forms.TreeView();
			this.imgLocicals = new System.Windows.Forms.ImageList(this.components);
			this.btnChange = new System.Windows.Forms.Button();
			this.btnLine = new System.Windows.Forms.Button();
			this.btnAdvanced = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.txtPreview = new System.Windows.Forms.TextBox();
			this.grpAdd.SuspendLayout();
			this.grpInsert.SuspendLayout();
			this.grpDel.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnExpr
			// 
			this.btnExpr.Location = new System.Drawing.Point(7, 16);
			this.btnExpr.Name = "btnExpr";
			this.btnExpr.Size = new System.Drawing.Size(64, 24);
			this.btnExpr.TabIndex = 0;
			this.btnExpr.Text = "Word";
			this.btnExpr.Click += new System.EventHandler(this.btnExpr_Click);
			// 
			// grpAdd
			// 
			this.grpAdd.Controls.Add(this.grpInsert);
			this.grpAdd.Controls.Add(this.btnExpr);
			this.grpAdd.Location = new System.Drawing.Point(8, 280);
			this.grpAdd.Name = "grpAdd";
			this.grpAdd.Size = new System.Drawing.Size(160, 80);
			this.grpAdd.TabIndex = 0;
			this.grpAdd.TabStop = false;
			// 
			// grpInsert
			// 
			this.grpInsert.Controls.Add(this.btnNear);
			this.grpInsert.Controls.Add(this.btnOr);
			this.grpInsert.Controls.Add(this.btnNot);
			this.grpInsert.Controls.Add(this.btnAnd);
			this.grpInsert.Location = new System.Drawing.Point(80, 16);
			this.grpInsert.Name = "grpInsert";
			this.grpInsert.Size = new System.Drawing.Size(72, 56);
			this.grpInsert.TabIndex = 0;
			this.grpInsert.TabStop = false;
			// 
			// btnNear
			// 
			this.btnNear.Location = new System.Drawing.Point(40, 16);
			this.btnNear.Name = "btnNear";
			this.btnNear.Size = new System.Drawing.Size(24, 24);
			this.btnNear.TabIndex = 2;
			this.btnNear.Text = "Nr";
			this.btnNear.Click += new System.EventHandler(this.btnNear_Click);
			// 
			// btnOr
			// 
			this.btnOr.Location = new System.Drawing.Point(40, 48);
			this.btnOr.Name = "btnOr";
			this.btnOr.Size = new System.Drawing.Size(24, 24);
			this.btnOr.TabIndex = 1;
			this.btnOr.Text = "O";
			this.btnOr.Click += new System.EventHandler(this.btnOr_Click);
			// 
			// btnNot
			// 
			this.btnNot.Location = new System.Drawing.Point(8, 48);
			this.btnNot.Name = "btnNot";
			this.btnNot.Size = new System.Drawing.Size(24, 24);
			this.btnNot.TabIndex = 3;
			this.btnNot.Text = "Ot";
			this.btnNot.Click += new System.EventHandler(this.btnNot_Click);
			// 
			// btnAnd
			// 
			this.btnAnd.Location = new System.Drawing.Point(8, 16);
			this.btnAnd.Name = "btnAnd";
			this.btnAnd.Size = new System.Drawing.Size(24, 24);
			this.btnAnd.TabIndex = 0;
			this.btnAnd.Text = "A";
			this.btnAnd.Click += new System.EventHandler(this.btnAnd_Click);
			// 
			// grpDel
			// 
			this.grpDel.Controls.Add(this.btnBranch);
			this.grpDel.Controls.Add(this.btnAll);
			this.grpDel.Location = new System.Drawing.Point(8, 368);
			this.grpDel.Name = "grpDel";
			this.grpDel.Size = new System.Drawing.Size(160, 48);
			this.grpDel.TabIndex = 2;
			this.grpDel.TabStop = false;
			// 
			// btnBranch
			// 
			this.btnBranch.Location = new System.Drawing.Point(80, 16);
			this.btnBranch.Name = "btnBranch";
			this.btnBranch.Size = new System.Drawing.Size(72, 24);
			this.btnBranch.TabIndex = 1;
			this.btnBranch.Text = "sub Tree";
			this.btnBranch.Click += new System.EventHandler(this.btnBranch_Click);
			// 
			// btnAll
			// 
			this.btnAll.Location = new System.Drawing.Point(8, 16);
			this.btnAll.Name = "btnAll";
			this.btnAll.Size = new System.Drawing.Size(64, 24);
			this.btnAll.TabIndex = 0;
			this.btnAll.Text = "All";
			this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
			// 
			// mainTree
			// 
			this.mainTree.HideSelection = false;
			this.mainTree.ImageList = this.imgLocicals;
			this.mainTree.LabelEdit = true;
			this.mainTree.Location = new System.Drawing.Point(8, 8);
			this.mainTree.Name = "mainTree";
			this.mainTree.Size = new System.Drawing.Size(630, 264);
			this.mainTree.TabIndex = 3;
			this.mainTree.DoubleClick += new System.EventHandler(this.mainTree_DoubleClick);
			this.mainTree.Enter += new System.EventHandler(this.mainTree_Enter);
			this.mainTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mainTree_KeyUp);
			this.mainTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mainTree_AfterSelect);
			// 
			// imgLocicals
			// 
			this.imgLocicals.ImageSize = new System.Drawing.Size(16, 16);
			this.imgLocicals.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLocicals.ImageStream")));
			this.imgLocicals.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnChange
			// 
			this.btnChange.Location = new System.Drawing.Point(8, 344);
			this.btnChange.Name = "btnChange";
			this.btnChange.Size = new System.Drawing.Size(160, 24);
			this.btnChange.TabIndex = 4;
			this.btnChange.Text = "Change current";
			this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
			// 
			// btnLine
			// 
			this.btnLine.Location = new System.Drawing.Point(176, 368);
			this.btnLine.Name = "btnLine";
			this.btnLine.Size = new System.Drawing.Size(64, 24);
			this.btnLine.TabIndex = 5;
			this.btnLine.Text = "Line";
			this.btnLine.Click += new System.EventHandler(this.btnLine_Click);
			// 
			// btnAdvanced
			// 
			this.btnAdvanced.Location = new System.Drawing.Point(176, 312);
			this.btnAdvanced.Name = "btnAdvanced";
			this.btnAdvanced.Size = new System.Drawing.Size(64, 24);
			this.btnAdvanced.TabIndex = 6;
			this.btnAdvanced.Text = "Advanced";
			this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.label1.Location = new System.Drawing.Point(8, 416);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(86, 16);
			this.label1.TabIndex = 7;
			this.label1.Text = "RegExp pattern:";
			// 
			// txtPreview
			// 
			this.txtPreview.Location = new System.Drawing.Point(8, 440);
			this.txtPreview.Name = "txtPreview";
			this.txtPreview.ReadOnly = true;
			this.txtPreview.Size = new System.Drawing.Size(624, 20);
			this.txtPreview.TabIndex = 8;
			this.txtPreview.Text = "...";
			// 
			// VisualRegExpMaker
			// 
			this.AcceptButton = this.btnChange;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(645, 473);
			this.Controls.Add(this.txtPreview);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnAdvanced);
			this.Controls.Add(this.btnLine);
			this.Controls.Add(this.btnChange);
			this.Controls.Add(this.mainTree);
			this.Controls.Add(this.grpDel);
			this.Controls.Add(this.grpAdd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VisualRegExpMaker";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Visual RegExp Maker";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.VisualRegExpMaker_Closing);
			this.Load += new System.EventHandler(this.VisualRegExpMaker_Load);
			this.Resize += new System.EventHandler(this.VisualRegExpMaker_Resize);
			this.grpAdd.ResumeLayout(false);
			this.grpInsert.ResumeLayout(false);
			this.grpDel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		// This method manage notification about a change in tree selection
		// i use this point as opportunity to recomend allowance of available actions
		// ---change selected node
		// ---insert logical
		// ---insert rangeform
		// ---delete all subtree

		private void mainTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// update onability of all other controls
			this.Update_Logicals_n_Exprs();

			// Once any node is selected, deleting and changing become possible.
			this.btnAll.Enabled	=	true;
			this.btnBranch.Enabled	=	true;
			this.btnChange.Enabled	=	true;
		}

		private void Update_Logicals_n_Exprs()
		{
			// Make enabled all events for events activation
			this.btnAnd.Enabled		=	true;
			this.btnOr.Enabled		=	true;
			this.btnNear.Enabled	=	true;
			// Not starts disabled and is enabled only for a text term holding a wXRange or wXList
			// whose parent is not a Not.
			this.btnNot.Enabled		=	false;
			this.btnExpr.Enabled	=	true;

			// 1. Find proper tree node and xml element
			TreeNode tNode=mainTree.SelectedNode;
			string	xPath=null;
			if(tNode!=null)
				xPath=TreeXmlizer.ResolvePath(tNode);

			XmlElement	xElement=null;
			if(tNode!=null)
				xElement  =  this.treeXmlz.ResolveElement(xPath);
			else
				// Get the root element
				xElement=this.treeXmlz.Document.DocumentElement;

			// 2. Take information about xml element
			string	ndType=string.Empty;
			string	nldata=string.Empty;
			ndType=xElement.GetAttribute(TreeXmlizer.sType);
			nldata=xElement.GetAttribute(TreeXmlizer.sValue);

			// 3. Process nodess

			// 3.1   Context node is [Text]
			if(ndType==(TreeNodeType.Text).ToString())
			{
				// Clean selected plug for expression button
				// But only if it is a root node is selected
				if(tNode.Parent==null)
					this.btnExpr.Enabled=false;

				// If parent element is [Logic][Not] - turn off [Not] button and [Expr]
				XmlElement parentElement=(XmlElement)xElement.ParentNode;
				if(parentElement.GetAttribute(TreeXmlizer.sValue)==LogicalNodeType.Not.ToString())
					this.btnExpr.Enabled=false;


				// Protection of the [Not] button
				// REASON-1  Not negates only [wXRange] or [wXList]
				object	realType=ReSerializator.DeSerialize(nldata);
				
				// REASON-2  parent element can't is [Not]
				if((realType is wXRange || realType is wXList)
					&& 
					parentElement.GetAttribute(TreeXmlizer.sValue)!=LogicalNodeType.Not.ToString())
					this.btnNot.Enabled=true;
					
				return;
			}

			// 3.2   Context node is [Logical]
			if(ndType==(TreeNodeType.Logical).ToString())
			{

				// If element.Value is [Not] and [ChildCount>=1]    !expr - dangerous
				if(xElement.GetAttribute(TreeXmlizer.sValue)==LogicalNodeType.Not.ToString() 
					&& 
					xElement.ChildNodes.Count>=1)
					this.btnExpr.Enabled=false;

				
				return;
			}
		}


		private void	SaveRegExp()
		{
			// Write down advanced settings
			treeXmlz.Document.DocumentElement.SetAttribute(TreeXmlizer.dIgnoreCase, 
				advForm.IgnoreCase==true? true.ToString()   :	false.ToString() );
			treeXmlz.Document.DocumentElement.SetAttribute(TreeXmlizer.dAdvXChars, 
				advForm.AppendSpecialChars==true? true.ToString()   :	false.ToString() );

			// Retreive updated xml data
			this.xmlString=this.treeXmlz.Document.OuterXml;
			
			// Generete the sresulted RegExp string
			RegExpGenerator.AdvChars=advForm.AppendSpecialChars;
			RegExpGenerator.IgnoreCase=advForm.IgnoreCase;
			this.regExpString=RegExpGenerator.GenerateRegExp(this.treeXmlz.Document);
		}

		// This event is handled when you want catch some pi
		// here we will hadle [Escape key]
		private void mainTree_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// If we face the [Escape]
			if(e.KeyCode==Keys.Escape)
			{
				// A null argument marks a close started from the Escape key rather than from the
				// Closing event.
				this.ActClosing(null);
			}
		}

		private void VisualRegExpMaker_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// checkExit is cleared once the user has answered, so the Closing event raised by
			// Close() does not ask a second time.
			if(this.checkExit)
			{
				this.ActClosing(e);
			}
		}

		private void ActClosing(System.ComponentModel.CancelEventArgs cancelArg)
		{
			DialogResult		rslt=
				MessageBox.Show(this,"Do You want to save changes?","Question",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
			switch(rslt)
			{
				// Save accepted
				case DialogResult.Yes:
					
					// Yes saves the XML and the pattern into the fields read through XmlData and
					// RegExpData.
					this.accepted=true;	// don't cancel out
					this.SaveRegExp();	// save critical information into context
					this.checkExit=false;			// switch off message check

					// From the Escape key the form must be closed here. From the Closing event it
					// is already closing.
					if(cancelArg==null)
					{
						// Explicit closing by the Accept button
						this.Close();
					}
					else
					{
						// Reacting on the closing form
					}
					return;
					
				// Save refused
				case DialogResult.No:

					// No leaves the saved strings as they were and marks the dialog as not
					// accepted.
					this.accepted=false;// cancel out
					this.checkExit=false;			// switch off message check
				
					if(cancelArg==null)
					{
						// Explicit closing by the Accept button
						this.Close();
					}
					else
					{
						// Cancel button, do nothing
					}
					return;

				// Turn out to an editor
				case DialogResult.Cancel:
					// Cancel keeps the form open only when it came from the Closing event. From
					// the Escape key nothing happens.
					if(cancelArg!=null)
					{
						cancelArg.Cancel = true;
					}
					return;
			}
		}
	
		// Implementing the "IRegExpMgr" interface
		public bool IgnoreCase
		{
			get
			{
				return this.advForm.IgnoreCase;
			}
		}

		// Implementing the "IRegExpMgr" interface
		public string XmlData
		{
			get
			{
				return this.xmlString;
			}
			set
			{
				xmlString=value;
			}
		}

		/// <summary>
		/// Empty until the user chooses Yes on closing.
		/// </summary>
		public string RegExpData
		{
			get
			{
				return regExpString;
			}
		}

		public bool Accepted
		{
			get
			{
				return accepted;
			}
		}

		private void mainTree_Enter(object sender, System.EventArgs e)
		{
			this.mainTree.ExpandAll();	
		}

		private void mainTree_DoubleClick(object sender, System.EventArgs e)
		{
			// Start change current handler
			if(this.mainTree.SelectedNode!=null)
				this.ProcessNodeChanging();
			
			// Expand all the nodes in the main tree
			this.mainTree.ExpandAll();

			// Update <<Preview>>  window
			this.UpdatePreview();
		}

		private void btnAdvanced_Click(object sender, System.EventArgs e)
		{
			this.advForm.ShowDialog(this);
			this.mainTree.Focus();
			this.UpdatePreview();
		}

		// This class gathers the switching of logical terms
		// i made expression changing in dedicated structure for readability purposes
		private class LNodeSwitcher
		{
			// Switch expression to [Or]
			internal static void	Switch2Or(TreeNode tNode, XmlElement xElem)
			{
				xElem.SetAttribute(TreeXmlizer.sValue ,LogicalNodeType.Or.ToString());
				xElem.SetAttribute(TreeXmlizer.sScrName ,LogicalNodeType.Or.ToString());
				// Image indexes per kind are And 0, Not 1, Or 2, Near 3. Keep them in step with
				// the image list order.
				tNode.ImageIndex=2;	
				tNode.SelectedImageIndex=2;
				tNode.Text=LogicalNodeType.Or.ToString();
			}
		
			// Switch expression to [Near]
			internal static void	Switch2Near(TreeNode tNode, XmlElement xElem)
			{
				xElem.SetAttribute(TreeXmlizer.sValue ,LogicalNodeType.Near.ToString());
				xElem.SetAttribute(TreeXmlizer.sScrName ,LogicalNodeType.Near.ToString());
				tNode.ImageIndex=3;	
				tNode.SelectedImageIndex=3;
				tNode.Text=LogicalNodeType.Near.ToString();
			}
			
			// Switch expression to [And]
			internal static void	Switch2And(TreeNode tNode, XmlElement xElem)
			{
				xElem.SetAttribute(TreeXmlizer.sValue ,LogicalNodeType.And.ToString());
				xElem.SetAttribute(TreeXmlizer.sScrName ,LogicalNodeType.And.ToString());
				tNode.ImageIndex=0;	
				tNode.SelectedImageIndex=0;
				tNode.Text=LogicalNodeType.And.ToString();
			}

			// Switch expression to [Not]
			internal static	void	Switch2Not(TreeNode tNode, XmlElement xElem)
			{
				xElem.SetAttribute(TreeXmlizer.sValue ,LogicalNodeType.Not.ToString());
				xElem.SetAttribute(TreeXmlizer.sScrName ,LogicalNodeType.Not.ToString());
				tNode.ImageIndex=1;	
				tNode.SelectedImageIndex=1;
				tNode.Text=LogicalNodeType.Not.ToString();
			}
		}

		private void VisualRegExpMaker_Resize(object sender, System.EventArgs e)
		{
			int form_width=this.Width;
			
			// Resize tree container
			form_width-=(this.mainTree.Left+ 8);	// Effective coordinates of control
			this.mainTree.Width=form_width;	// Write down new width

			// Resize preview text area
			int	txt_width=form_width-15;
			this.txtPreview.Width=txt_width;
		}
	}
}
