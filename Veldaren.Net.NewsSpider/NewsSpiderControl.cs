/*
 * Hosts a tree on the left and a pane area on the right, where six manager panes share one docked
 * space and only the pane whose root tree node holds the selection stays visible. Each pane owns
 * one root node, in array order, so a node's root index picks its pane for both selection and
 * right-click menus. The constructor wires up shared icons and builds the roots. When a check says
 * setup is needed, it opens the task wizard from a background thread after a short delay. Buttons
 * open the wizard, a Help/About menu and registration, and a small password dialog is also defined
 * here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Permissions;
using System.IO;



using Veldaren.GuiEx;
using LNSecurity;



namespace Veldaren.Net.NewsSpider
{
	public class NewsSpiderControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panelManagersExplorer;
		private System.Windows.Forms.Splitter splitterTreeList;
		private System.Windows.Forms.Panel panelManagersView;
		/// <summary>
		/// Indexed by root node position: element i owns the i-th root node, so the order here must
		/// match the order in which roots are added.
		/// </summary>
		private IManagerExplorer[] mgrComponents = null;
		private System.Windows.Forms.TreeView treeManagersExplorer;
		private System.Windows.Forms.ImageList iconsList;
		private ServerMControl serversMgrCtrl;
		private GroupsMControl groupsMgrCtrl;
		private TasksMControl tasksMControl;
		private SpidingMControl spidingUiCtrl;
		private System.Windows.Forms.Button btnAbout;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnWizard;
		private GroupsListCash groupsListCash;
		private PostsMControl postsMgrControl;

		/// <summary>
		/// Shared by all instances and set outside this class; the Register button calls it without
		/// a null check, so it must be assigned before that click.
		/// </summary>
		public static LNSecurity.Registration registration;



		/// <summary>
		/// Raised from the About menu item only when something has subscribed.
		/// </summary>
		public event AboutRequestedEventHandler OnAboutRequest = null;
		public event HelpRequestedEventHandler OnHelpRequest = null;


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		#region Construction.
		public NewsSpiderControl()
		{
			InitializeComponent();
			// The shared icon list is set before the panes' ShowIcons calls and before any tree
			// node is built, so all of them see the same images.
			IconsHolder.Icons = iconsList;
			this.treeManagersExplorer.ImageList = IconsHolder.Icons;

			serversMgrCtrl.ShowIcons();
			tasksMControl.ShowIcons();
			groupsMgrCtrl.groupsLstView.ShowIcon();


			this.InitializeManagerComponents();
			// The wizard starts on a separate thread so the constructor can return and the control
			// can be created and shown before the dialog opens.
			if( LChecking.IsWizardNeeded() )
				new Thread( new ThreadStart( this.ThreadProc ) ).Start();
		}


		void ThreadProc()
		{
			// Invoke needs the control's window handle, so the thread waits a second at a time until
			// the UI thread has created it; ShowDialog then runs on the thread that owns the control.
			// A control closed first gets no wizard.
			do
				Thread.Sleep( 1000 );
			while( !this.IsHandleCreated && !this.IsDisposed );
			try
			{
				this.Invoke( new ProcPtr( this.ThreadingCrutch ), new object[] { this } );
			}
			catch( InvalidOperationException ) {}
		}


		void ThreadingCrutch( NewsSpiderControl newsCtrl )
		{
			NewsSpiderControl.WizardRunner( newsCtrl );
		}


		private void InitializeManagerComponents()
		{
			TreeNode node;
			// The order here fixes both the root node order and the index lookup that the tree
			// handlers use.
			this.mgrComponents = new IManagerExplorer[]{ this.serversMgrCtrl,
														 this.groupsListCash,
														 this.groupsMgrCtrl,
														 this.tasksMControl,
														 this.spidingUiCtrl,
														 this.postsMgrControl
													   };
			// Root nodes
			foreach( IManagerExplorer ctrl in this.mgrComponents )
			{
				node = new TreeNode();
				this.treeManagersExplorer.Nodes.Add( node );
				// Each pane receives its own empty root node to fill; panes start hidden and
				// docked to fill the shared view panel.
				ctrl.SetRootNode( node );
				( (UserControl)ctrl ).Visible = false;
				( (UserControl)ctrl ).Dock = DockStyle.Fill;
			}
		}



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NewsSpiderControl));
			this.panelManagersExplorer = new System.Windows.Forms.Panel();
			this.btnWizard = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnAbout = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.treeManagersExplorer = new System.Windows.Forms.TreeView();
			this.splitterTreeList = new System.Windows.Forms.Splitter();
			this.panelManagersView = new System.Windows.Forms.Panel();
			this.postsMgrControl = new PostsMControl();
			this.groupsListCash = new GroupsListCash();
			this.spidingUiCtrl = new SpidingMControl();
			this.tasksMControl = new TasksMControl();
			this.groupsMgrCtrl = new GroupsMControl();
			this.serversMgrCtrl = new ServerMControl();
			this.iconsList = new System.Windows.Forms.ImageList(this.components);
			this.panelManagersExplorer.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelManagersExplorer
			// 
			this.panelManagersExplorer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelManagersExplorer.Controls.AddRange(new System.Windows.Forms.Control[] {
																								 this.btnWizard,
																								 this.groupBox1,
																								 this.btnAbout,
																								 this.btnHelp,
																								 this.treeManagersExplorer});
			this.panelManagersExplorer.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelManagersExplorer.Name = "panelManagersExplorer";
			this.panelManagersExplorer.Size = new System.Drawing.Size(240, 404);
			this.panelManagersExplorer.TabIndex = 0;
			this.panelManagersExplorer.Resize += new System.EventHandler(this.panelManagersExplorer_Resize);
			// 
			// btnWizard
			// 
			this.btnWizard.Image = ((System.Drawing.Image)(resources.GetObject("btnWizard.Image")));
			this.btnWizard.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnWizard.Location = new System.Drawing.Point(4, 4);
			this.btnWizard.Name = "btnWizard";
			this.btnWizard.Size = new System.Drawing.Size(72, 24);
			this.btnWizard.TabIndex = 4;
			this.btnWizard.Text = "    Wizard";
			this.btnWizard.Click += new System.EventHandler(this.btnWizard_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(0, 32);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(228, 4);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "groupBox1";
			// 
			// btnAbout
			// 
			this.btnAbout.Image = ((System.Drawing.Image)(resources.GetObject("btnAbout.Image")));
			this.btnAbout.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAbout.Location = new System.Drawing.Point(80, 4);
			this.btnAbout.Name = "btnAbout";
			this.btnAbout.Size = new System.Drawing.Size(72, 24);
			this.btnAbout.TabIndex = 2;
			this.btnAbout.Text = "     Help...";
			this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp.Image")));
			this.btnHelp.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.btnHelp.Location = new System.Drawing.Point(156, 4);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(72, 24);
			this.btnHelp.TabIndex = 1;
			this.btnHelp.Text = "     Register";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// treeManagersExplorer
			// 
			this.treeManagersExplorer.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeManagersExplorer.ImageIndex = -1;
			this.treeManagersExplorer.ItemHeight = 20;
			this.treeManagersExplorer.Location = new System.Drawing.Point(0, 36);
			this.treeManagersExplorer.Name = "treeManagersExplorer";
			this.treeManagersExplorer.SelectedImageIndex = -1;
			this.treeManagersExplorer.Size = new System.Drawing.Size(250, 364);
			this.treeManagersExplorer.TabIndex = 0;
			this.treeManagersExplorer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeManagersExplorer_MouseDown);
			this.treeManagersExplorer.Click += new System.EventHandler(this.treeManagersExplorer_Click);
			this.treeManagersExplorer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeManagersExplorer_MouseUp);
			this.treeManagersExplorer.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeManagersExplorer_AfterSelect);
			// 
			// splitterTreeList
			// 
			this.splitterTreeList.Location = new System.Drawing.Point(240, 0);
			this.splitterTreeList.Name = "splitterTreeList";
			this.splitterTreeList.Size = new System.Drawing.Size(3, 404);
			this.splitterTreeList.TabIndex = 1;
			this.splitterTreeList.TabStop = false;
			// 
			// panelManagersView
			// 
			this.panelManagersView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelManagersView.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.postsMgrControl,
																							this.groupsListCash,
																							this.spidingUiCtrl,
																							this.tasksMControl,
																							this.groupsMgrCtrl,
																							this.serversMgrCtrl});
			this.panelManagersView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelManagersView.Location = new System.Drawing.Point(243, 0);
			this.panelManagersView.Name = "panelManagersView";
			this.panelManagersView.Size = new System.Drawing.Size(293, 404);
			this.panelManagersView.TabIndex = 2;
			// 
			// postsMgrControl
			// 
			this.postsMgrControl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.postsMgrControl.Location = new System.Drawing.Point(104, 100);
			this.postsMgrControl.Name = "postsMgrControl";
			this.postsMgrControl.Size = new System.Drawing.Size(100, 104);
			this.postsMgrControl.TabIndex = 5;
			// 
			// groupsListCash
			// 
			this.groupsListCash.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.groupsListCash.Location = new System.Drawing.Point(104, 0);
			this.groupsListCash.Name = "groupsListCash";
			this.groupsListCash.Size = new System.Drawing.Size(100, 100);
			this.groupsListCash.TabIndex = 4;
			// 
			// spidingUiCtrl
			// 
			this.spidingUiCtrl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.spidingUiCtrl.Location = new System.Drawing.Point(4, 304);
			this.spidingUiCtrl.Name = "spidingUiCtrl";
			this.spidingUiCtrl.Size = new System.Drawing.Size(96, 96);
			this.spidingUiCtrl.TabIndex = 3;
			// 
			// tasksMControl
			// 
			this.tasksMControl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.tasksMControl.Location = new System.Drawing.Point(4, 212);
			this.tasksMControl.Name = "tasksMControl";
			this.tasksMControl.Size = new System.Drawing.Size(96, 88);
			this.tasksMControl.TabIndex = 2;
			// 
			// groupsMgrCtrl
			// 
			this.groupsMgrCtrl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.groupsMgrCtrl.Location = new System.Drawing.Point(0, 104);
			this.groupsMgrCtrl.Name = "groupsMgrCtrl";
			this.groupsMgrCtrl.Size = new System.Drawing.Size(100, 100);
			this.groupsMgrCtrl.TabIndex = 1;
			// 
			// serversMgrCtrl
			// 
			this.serversMgrCtrl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.serversMgrCtrl.Name = "serversMgrCtrl";
			this.serversMgrCtrl.Size = new System.Drawing.Size(100, 100);
			this.serversMgrCtrl.TabIndex = 0;
			this.serversMgrCtrl.Visible = false;
			// 
			// iconsList
			// 
			this.iconsList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.iconsList.ImageSize = new System.Drawing.Size(16, 16);
			this.iconsList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconsList.ImageStream")));
			this.iconsList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// NewsSpiderControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelManagersView,
																		  this.splitterTreeList,
																		  this.panelManagersExplorer});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "NewsSpiderControl";
			this.Size = new System.Drawing.Size(536, 404);
			this.panelManagersExplorer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events handling.
		private void treeManagersExplorer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// A right-click does not move the selection in a TreeView, so the node under the
				// cursor is selected here first; over empty space GetNodeAt gives null and the
				// selection is cleared.
				if( e.Button == MouseButtons.Right )
					this.treeManagersExplorer.SelectedNode = this.treeManagersExplorer.GetNodeAt( e.X, e.Y );
			}
			catch
			{
			}
		}
		


		private void treeManagersExplorer_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if( e.Button == MouseButtons.Right )
				{
					TreeNode selectedNode = this.treeManagersExplorer.SelectedNode;
					// Walks up at most two levels to reach the root, so nodes down to
					// grandchildren resolve; for a grandchild under the third root, the
					// grandparent has Index 2 and the groups pane builds the menu. With no
					// selection the null access throws and the catch shows nothing.
					TreeNode rootNode = selectedNode.Parent == null ? selectedNode : selectedNode.Parent.Parent == null ? selectedNode.Parent : selectedNode.Parent.Parent;
					int mgrIndex = rootNode.Index;
					// The pane returns its menu through ExecuteCmd's object result, which must be
					// a ContextMenu or the cast throws into the empty catch.
					ContextMenu menu = (ContextMenu)this.mgrComponents[mgrIndex].ExecuteCmd( selectedNode,
																							 ExCommand.ShowMenu
																						   );
					menu.Show( this.treeManagersExplorer, new Point( e.X, e.Y ) );
				}
			}
			catch
			{
			}
		}

		private void treeManagersExplorer_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			try
			{
				TreeNode selectedNode = this.treeManagersExplorer.SelectedNode;
				TreeNode rootNode = selectedNode.Parent == null ? selectedNode : selectedNode.Parent.Parent == null ? selectedNode.Parent : selectedNode.Parent.Parent;
				int mgrIndex =  rootNode.Index;
				// Hides every pane but the chosen one, then sends Select with the root node, not
				// the clicked child, to that pane.
				foreach( IManagerExplorer mgrCtrl in this.mgrComponents )
				{
					UserControl userCtrl = (UserControl)mgrCtrl;
					if( userCtrl != this.mgrComponents[mgrIndex] )
						userCtrl.Visible = false;
				}
				this.mgrComponents[mgrIndex].ExecuteCmd( rootNode, ExCommand.Select );
			}
			catch
			{
			}

		}

		private void treeManagersExplorer_Click(object sender, System.EventArgs e)
		{
			try
			{
				TreeNode selectedNode = this.treeManagersExplorer.SelectedNode;
				// Repeats the AfterSelect work so that clicking the node already selected, which
				// raises no AfterSelect, still sends Select to its pane.
				TreeNode rootNode = selectedNode.Parent == null ? selectedNode : selectedNode.Parent.Parent == null ? selectedNode.Parent : selectedNode.Parent.Parent;

				int mgrIndex =  rootNode.Index;

				foreach( IManagerExplorer mgrCtrl in this.mgrComponents )
				{
					UserControl userCtrl = (UserControl)mgrCtrl;
					if( userCtrl != this.mgrComponents[mgrIndex] )
						userCtrl.Visible = false;
				}

				this.mgrComponents[mgrIndex].ExecuteCmd( rootNode, ExCommand.Select );
			}
			catch
			{
			}
		}


		private void panelManagersExplorer_Resize(object sender, System.EventArgs e)
		{
			try
			{
				// Keeps the panel at least 235 pixels wide so the three 72-pixel buttons at x 4,
				// 80 and 156 stay visible; setting Width here raises Resize again, which then
				// passes the check.
				if( this.panelManagersExplorer.Width < 235 )
					this.panelManagersExplorer.Width = 235;

				this.groupBox1.Width = this.panelManagersExplorer.ClientSize.Width;
				this.treeManagersExplorer.Width = this.panelManagersExplorer.ClientSize.Width;
				// The tree fills the space below the separator: with a client area of 231 by 400
				// and the tree's top at 36, it becomes 231 by 364.
				this.treeManagersExplorer.Height = this.panelManagersExplorer.ClientSize.Height - this.treeManagersExplorer.Top;
			}
			catch
			{
			}
		}


		/// <summary>
		/// The button labeled Register opens the registration UI through the shared static
		/// instance.
		/// </summary>
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			NewsSpiderControl.registration.ShowRegistration();
		}


		private void btnWizard_Click(object sender, System.EventArgs e)
		{
			NewsSpiderControl.WizardRunner( this );
		}


		internal static void WizardFormRunner()
		{
		}


		/// <summary>
		/// Makes sure the Data and Data\Cache folders exist relative to the current directory,
		/// resets the wizard's ending state and the shared success flag, then shows the wizard
		/// modally with the control as owner and disposes it when it closes; both the button and the
		/// start-up thread go through here.
		/// </summary>
		internal static void WizardRunner( NewsSpiderControl spiderCtrl )
		{
			TaskWizardForm wizard = new TaskWizardForm();
			if( !Directory.Exists( "Data" ) )
				Directory.CreateDirectory( "Data" );
			if( !Directory.Exists( Path.Combine( "Data", "Cache" ) ) )
				Directory.CreateDirectory( Path.Combine( "Data", "Cache" ) );
			wizard.Ender = EndedBy.CloseBox;
			SuccessorCrutch.IsSucceed = false;
			wizard.ShowDialog( spiderCtrl );
			wizard.Dispose();
		}


		private void menuHelp_Click( object sender, System.EventArgs e )
		{
			// The help file is passed by bare name, with no folder.
			Help.ShowHelp( this, "NGEhelp.chm" );
		}


		private void menuAbout_Click( object sender, System.EventArgs e )
		{
			if( this.OnAboutRequest != null )
				this.OnAboutRequest( this, new AboutRequestedEventArgs() );
		}


		private void btnAbout_Click(object sender, System.EventArgs e)
		{
			// The point is taken in the button's own coordinates and is built from its location in
			// the panel: (80 - 90, 4 + 15) gives (-10, 19), just left of the button's left edge.
			this.MakeMenu().Show( this.btnAbout, new Point( this.btnAbout.Location.X - 90, this.btnAbout.Location.Y + 15 ) );
		}


		/// <summary>
		/// A new menu is built on every click; the item with text "-" renders as a separator, and
		/// the Help item reuses the About button's image.
		/// </summary>
		private ContextMenu MakeMenu()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NewsSpiderControl));

			ContextMenu menu			= new ContextMenu();
			MenuItemEx miHelp			= new MenuItemEx();
			MenuItemEx miSep1			= new MenuItemEx();
			MenuItemEx miAbout			= new MenuItemEx();

			miHelp.Text					= "Help";
			miHelp.Icon					= (Bitmap)resources.GetObject( "btnAbout.Image" );
			miHelp.MenuStyle			= IconMenuStyle.OfficeXP;

			miSep1.Text					= "-";
			miSep1.MenuStyle			= IconMenuStyle.OfficeXP;

			miAbout.Text				= "About";
			miAbout.Icon				= (Bitmap)resources.GetObject( "bbAbout.Image" );
			miAbout.MenuStyle			= IconMenuStyle.OfficeXP;


			miHelp.Click				+= new EventHandler( this.menuHelp_Click );
			miAbout.Click				+= new EventHandler( this.menuAbout_Click );		

			menu.MenuItems.Add( miHelp );
			menu.MenuItems.Add( miSep1 );
			menu.MenuItems.Add( miAbout );

			return menu;
		}
		#endregion


		#region	CallBacking.
		private delegate void ProcPtr( NewsSpiderControl newsCtrl );
		#endregion
	}


	#region class PasswordForm : Form
	/// <summary>
	/// Modal prompt whose result is read from Accepted and Password after it closes.
	/// </summary>
	internal sealed class PasswordForm : Form
	{
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtPassword;
		/// <summary>
		/// Stays false unless Ok is pressed, so closing by the title bar or by Escape, which clicks
		/// Cancel, counts as cancel.
		/// </summary>
		private bool accepted = false;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PasswordForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}




		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOk = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(132, 40);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(52, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(188, 40);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(52, 23);
			this.button2.TabIndex = 2;
			this.button2.Text = "Cancel";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.txtPassword,
																					this.btnOk,
																					this.button2});
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(244, 68);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Enter password for your news server";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(4, 16);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(236, 21);
			this.txtPassword.TabIndex = 1;
			this.txtPassword.Text = "";
			// 
			// PasswordForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(246, 70);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBox1});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "PasswordForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NNTP Password";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		internal bool Accepted
		{
			get{ return this.accepted; }
			set{ this.accepted = value; }
		}
		/// <summary>
		/// Returns the typed text as is, and is empty when nothing was entered.
		/// </summary>
		internal string Password
		{
			get{ return this.txtPassword.Text; }
		}

		/// <summary>
		/// Ok closes without setting DialogResult, and a modal form closed that way reports Cancel,
		/// so callers must check Accepted rather than the ShowDialog result.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			this.accepted = true;
			this.Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.accepted = false;
			this.Close();
		}
	}
	#endregion
}
