/*
 * Keeps a list of saved harvesting tasks in four parallel, index-aligned stores: the static
 * tasksList, the rows of listOfTasks, the child nodes of rootNode, and the child elements of the
 * XML document written to the storage file. LoadData fills all four from disk once the host hands
 * over the tree node through SetRootNode. AcceptData, EditTask and the two remove handlers change
 * all four at the same index, and SaveData then rewrites the whole file. Tree and list commands
 * both end in the same edit, remove and run logic, so a row, a node and an XML element with equal
 * index always describe the same task.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using Veldaren.GuiEx;

using Veldaren.Net.Nntp;

namespace Veldaren.Net.NewsSpider
{
  /// <summary>
  /// Summary description for TasksMControl.
  /// </summary>
  /// 
  internal sealed class TasksMControl : System.Windows.Forms.UserControl, IManagerExplorer
  {
    /// <summary>
    /// Index-aligned with listOfTasks.Items, rootNode.Nodes and the XML root's children; every add,
    /// edit or remove must touch all of them at the same index.
    /// </summary>
    internal static ArrayList tasksList = new ArrayList();
    /// <summary>
    /// Stays null until LoadData runs, so SaveData and AcceptData depend on SetRootNode having been
    /// called first.
    /// </summary>
    private static XmlDocument xmlDoc = null;
    /// <summary>
    /// Set by the constructor to the most recently created instance.
    /// </summary>
    internal static TasksMControl tmc = null;

    /// <summary>
    /// Member names become XML element and attribute names through ToString(), so renaming a member
    /// changes the stored file format and older files no longer match.
    /// </summary>
    private enum XmlSpcs
    {
      TasksStorage,
      TaskEntry,
      Date,
      Name,
      Description,
      B64Data,
      SrcDir
    };

    /// <summary>
    /// Shown as the text of the tree node that the host passes to SetRootNode.
    /// </summary>
    private const string RootNodeName  = "Tasks manager";
    /// <summary>
    /// A relative path, so it is resolved against the process's current working directory.
    /// </summary>
    private const string StorageFileName = "Data/tasks.xlist";

    private System.Windows.Forms.PictureBox pictStatusBox;

    private System.Windows.Forms.Label lblStatusText;
    private System.Windows.Forms.ColumnHeader hdrTaskName;
    private System.Windows.Forms.ColumnHeader hdrDateStored;
    private System.Windows.Forms.ColumnHeader hdrDescription;
    private System.Windows.Forms.ListView listOfTasks;
    private System.Windows.Forms.Button btnRemove;
    private System.Windows.Forms.Button btnAdd;
    private System.Windows.Forms.Button btnRun;
    private System.Windows.Forms.Button btnProperties;
    private System.Windows.Forms.Button btnWizard;
    private System.Windows.Forms.LinkLabel lHelp;

    /// <summary>
    /// Receives the tree node this panel owns, shares the icon list with the list view, and loads
    /// stored tasks under that node.
    /// </summary>
    void IManagerExplorer.SetRootNode(TreeNode rootNode)
    {
      try
      {
        this.rootNode = rootNode;
        listOfTasks.SmallImageList = IconsHolder.Icons;

        this.rootNode.ImageIndex = 6;
        this.rootNode.SelectedImageIndex = 6;
        this.rootNode.Text = TasksMControl.RootNodeName;
        this.rootNode.Expand();

        // If loading throws, the user is warned and the document is written back out, which
        // replaces the stored file with whatever was in memory.
        try
        {
          LoadData();
        }
        catch
        {
          MessageBox.Show("Tasks storage file corrupted");
          SaveData();
        }
      }
      catch {}
    }

    /// <summary>
    /// Handles commands from the management tree; any exception makes the result null.
    /// </summary>
    object IManagerExplorer.ExecuteCmd(TreeNode treeNode, ExCommand cmd)
    {
      object obj = null;

      try
      {
        switch(cmd)
        {
          case ExCommand.Select:

            this.Visible = true;
            bool sel = false;

            // A selected child node at position i selects row i in the list, relying on the tree
            // and list sharing indexes. When only the root is selected, no child matches and the
            // list selection is cleared.
            for(int i = 0; i < treeNode.Nodes.Count; i++)
              if(treeNode.Nodes[i].IsSelected)
              {
                listOfTasks.SelectedItems.Clear();
                listOfTasks.Items[i].Selected = true;
                sel = true;
                break;
              }

            if(!sel)
              listOfTasks.SelectedItems.Clear();

            break;

          case ExCommand.ShowMenu:

            // Builds the tree-node variant of the menu, whose Remove, Run and Properties entries
            // are disabled for the root.
            obj = MakeMenu(treeNode);
            break;
        }
      }
      catch
      { 
        obj = null;
      }

      return obj;
    }

    private TreeNode rootNode = null;

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public TasksMControl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
      // Exposes this instance through the static field to callers that hold no reference to it.
      tmc = this;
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

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TasksMControl));
      this.pictStatusBox = new System.Windows.Forms.PictureBox();
      this.lblStatusText = new System.Windows.Forms.Label();
      this.listOfTasks = new System.Windows.Forms.ListView();
      this.hdrTaskName = new System.Windows.Forms.ColumnHeader();
      this.hdrDateStored = new System.Windows.Forms.ColumnHeader();
      this.hdrDescription = new System.Windows.Forms.ColumnHeader();
      this.btnRemove = new System.Windows.Forms.Button();
      this.btnRun = new System.Windows.Forms.Button();
      this.btnProperties = new System.Windows.Forms.Button();
      this.btnAdd = new System.Windows.Forms.Button();
      this.btnWizard = new System.Windows.Forms.Button();
      this.lHelp = new System.Windows.Forms.LinkLabel();
      this.SuspendLayout();
      // 
      // pictStatusBox
      // 
      this.pictStatusBox.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictStatusBox.Image")));
      this.pictStatusBox.Location = new System.Drawing.Point(4, 4);
      this.pictStatusBox.Name = "pictStatusBox";
      this.pictStatusBox.Size = new System.Drawing.Size(32, 32);
      this.pictStatusBox.TabIndex = 0;
      this.pictStatusBox.TabStop = false;
      // 
      // lblStatusText
      // 
      this.lblStatusText.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.lblStatusText.ForeColor = System.Drawing.SystemColors.Desktop;
      this.lblStatusText.Location = new System.Drawing.Point(44, 4);
      this.lblStatusText.Name = "lblStatusText";
      this.lblStatusText.Size = new System.Drawing.Size(332, 32);
      this.lblStatusText.TabIndex = 1;
      this.lblStatusText.Text = "Task manager";
      // 
      // listOfTasks
      // 
      this.listOfTasks.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.listOfTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                   this.hdrTaskName,
                                                                                   this.hdrDateStored,
                                                                                   this.hdrDescription});
      this.listOfTasks.FullRowSelect = true;
      this.listOfTasks.GridLines = true;
      this.listOfTasks.HideSelection = false;
      this.listOfTasks.Location = new System.Drawing.Point(0, 64);
      this.listOfTasks.Name = "listOfTasks";
      this.listOfTasks.Size = new System.Drawing.Size(448, 276);
      this.listOfTasks.TabIndex = 2;
      this.listOfTasks.View = System.Windows.Forms.View.Details;
      this.listOfTasks.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listOfTasks_MouseUp);
      this.listOfTasks.SelectedIndexChanged += new System.EventHandler(this.listOfTasks_SelectedIndexChanged);
      // 
      // hdrTaskName
      // 
      this.hdrTaskName.Text = "Task name";
      this.hdrTaskName.Width = 177;
      // 
      // hdrDateStored
      // 
      this.hdrDateStored.Text = "Date";
      this.hdrDateStored.Width = 81;
      // 
      // hdrDescription
      // 
      this.hdrDescription.Text = "Description";
      this.hdrDescription.Width = 174;
      // 
      // btnRemove
      // 
      this.btnRemove.Enabled = false;
      this.btnRemove.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnRemove.Image")));
      this.btnRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnRemove.Location = new System.Drawing.Point(144, 36);
      this.btnRemove.Name = "btnRemove";
      this.btnRemove.Size = new System.Drawing.Size(68, 24);
      this.btnRemove.TabIndex = 9;
      this.btnRemove.Text = "    Remove";
      this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
      // 
      // btnRun
      // 
      this.btnRun.Enabled = false;
      this.btnRun.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnRun.Image")));
      this.btnRun.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnRun.Location = new System.Drawing.Point(216, 36);
      this.btnRun.Name = "btnRun";
      this.btnRun.Size = new System.Drawing.Size(68, 24);
      this.btnRun.TabIndex = 10;
      this.btnRun.Text = "  Run";
      this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
      // 
      // btnProperties
      // 
      this.btnProperties.Enabled = false;
      this.btnProperties.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnProperties.Location = new System.Drawing.Point(288, 36);
      this.btnProperties.Name = "btnProperties";
      this.btnProperties.Size = new System.Drawing.Size(68, 24);
      this.btnProperties.TabIndex = 11;
      this.btnProperties.Text = "    Prop.";
      this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
      // 
      // btnAdd
      // 
      this.btnAdd.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnAdd.Image")));
      this.btnAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnAdd.Location = new System.Drawing.Point(0, 36);
      this.btnAdd.Name = "btnAdd";
      this.btnAdd.Size = new System.Drawing.Size(68, 24);
      this.btnAdd.TabIndex = 12;
      this.btnAdd.Text = "    Add";
      this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
      // 
      // btnWizard
      // 
      this.btnWizard.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnWizard.Image")));
      this.btnWizard.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnWizard.Location = new System.Drawing.Point(72, 36);
      this.btnWizard.Name = "btnWizard";
      this.btnWizard.Size = new System.Drawing.Size(68, 24);
      this.btnWizard.TabIndex = 13;
      this.btnWizard.Text = "    Wizard";
      this.btnWizard.Click += new System.EventHandler(this.btnWizard_Click);
      // 
      // lHelp
      // 
      this.lHelp.Location = new System.Drawing.Point(432, 40);
      this.lHelp.Name = "lHelp";
      this.lHelp.Size = new System.Drawing.Size(12, 16);
      this.lHelp.TabIndex = 14;
      this.lHelp.TabStop = true;
      this.lHelp.Text = "?";
      this.lHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lHelp_LinkClicked);
      // 
      // TasksMControl
      // 
      this.Controls.Add(this.lHelp);
      this.Controls.Add(this.btnWizard);
      this.Controls.Add(this.btnAdd);
      this.Controls.Add(this.btnProperties);
      this.Controls.Add(this.btnRun);
      this.Controls.Add(this.btnRemove);
      this.Controls.Add(this.listOfTasks);
      this.Controls.Add(this.lblStatusText);
      this.Controls.Add(this.pictStatusBox);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.Name = "TasksMControl";
      this.Size = new System.Drawing.Size(452, 344);
      this.Resize += new System.EventHandler(this.TasksMControl_Resize);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Called separately because the shared icon list may not be filled when the designer code
    /// runs; index 11 is the same image the Properties menu entry uses.
    /// </summary>
    internal void ShowIcons()
    {
      btnProperties.Image = IconsHolder.Icons.Images[11];
    }

    private void TasksMControl_Resize(object sender, System.EventArgs e)
    {
      try
      {
        // The list fills the width and everything below its top edge; the help link, 12 pixels
        // wide, is kept flush with the right edge.
        listOfTasks.Width  = this.Width;
        listOfTasks.Height = this.Height - listOfTasks.Top;
        lHelp.Location = new Point(this.Width - 12, lHelp.Location.Y);
      }
      catch { }
    }

    private void listOfTasks_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      try
      {
        // Only a right-click opens a menu; the null argument selects the list-view handlers, which
        // act on the selected row.
        if(e.Button == System.Windows.Forms.MouseButtons.Right)
        {
          ContextMenu ctxMenu = null;
          ctxMenu = MakeMenu(null);
          ctxMenu.Show(listOfTasks, new Point(e.X, e.Y));
        }
      }
      catch { }
    }

    /// <summary>
    /// Reads the storage file into xmlDoc and builds a TaskViewItem, a list row and a tree node for
    /// each element, in document order, so all stores share indexes.
    /// </summary>
    private void LoadData()
    {
      StreamReader isr = null;
      
      try
      {
        string data = null;

        // A missing or unreadable file leaves data null, which the code below handles as an empty
        // store.
        try
        {
          isr = new StreamReader(TasksMControl.StorageFileName, Encoding.Default);
          data = isr.ReadToEnd();
        }
        catch{}

        xmlDoc = new XmlDocument();
        // Clearing the resolver keeps the parser from fetching external DTDs or entities named in
        // the file.
        xmlDoc.XmlResolver = null;

        // An empty or missing file produces a fresh document with just the TasksStorage root
        // element.
        if( (data != null) && (data.Length > 0))
          xmlDoc.LoadXml(data);
        else
          xmlDoc.AppendChild(xmlDoc.CreateElement(XmlSpcs.TasksStorage.ToString()));

        XmlElement elm = null;

        for(int i=0; i < xmlDoc.DocumentElement.ChildNodes.Count; i++)
        {
          try
          {
            elm = (XmlElement)xmlDoc.DocumentElement.ChildNodes.Item(i);

            TaskViewItem taskItem = new TaskViewItem();
            // Line breaks are flattened only for display; the XML attribute and the task keep the
            // original text.
            taskItem.Description = elm.GetAttribute(XmlSpcs.Description.ToString());
            taskItem.TaskDate = elm.GetAttribute(XmlSpcs.Date.ToString());
            taskItem.TaskName = elm.GetAttribute(XmlSpcs.Name.ToString());

            // The task itself is stored as serialized text in the B64Data attribute; if it fails
            // to deserialize, the catch below drops the entry.
            taskItem.Task = (MiningTask)ReSerializator.DeSerialize(elm.GetAttribute(XmlSpcs.B64Data.ToString()));

            taskItem.SrcFolder = elm.GetAttribute(XmlSpcs.SrcDir.ToString());

            tasksList.Add(taskItem);

            ListViewItem item = new ListViewItem();
            item.Text = taskItem.TaskName;
            item.ImageIndex = 7;
            
            item.SubItems.Add(taskItem.TaskDate);
            item.SubItems.Add(taskItem.Description.Replace("\r\n", " "));
            
            listOfTasks.Items.Add(item);

            TreeNode node = new TreeNode();
            node.Text = taskItem.TaskName;
            node.SelectedImageIndex = 7;
            node.ImageIndex = 7;

            rootNode.Nodes.Add(node);
          }
          catch
          {
            // The bad element is removed from the document, so the one after it moves to position
            // i; stepping i back re-reads that position and keeps XML indexes aligned with the
            // list. The element is deleted from the file at the next SaveData.
            xmlDoc.DocumentElement.RemoveChild(elm);
            i--;
          }
        }
      }
      catch
      {
        // A file that does not parse leaves the document without its root: it gets an empty one,
        // and SetRootNode warns and writes it out.
        if(xmlDoc.DocumentElement == null)
          xmlDoc.AppendChild(xmlDoc.CreateElement(XmlSpcs.TasksStorage.ToString()));
        throw;
      }
      finally
      {
        if(isr != null) { isr.Close(); isr = null; }
      }
    }

    /// <summary>
    /// Rewrites the entire file from xmlDoc with four-space indentation; write errors are ignored,
    /// and the file is closed in every case.
    /// </summary>
    internal void SaveData()
    {
      XmlTextWriter tWriter = null;

      try
      {
        tWriter = new XmlTextWriter(TasksMControl.StorageFileName, Encoding.Default);
        tWriter.Formatting = Formatting.Indented;
        tWriter.Indentation = 4;
        xmlDoc.WriteTo(tWriter);
        tWriter.Flush();
      }
      catch{}
      finally
      {
        if(tWriter != null) { tWriter.Close(); tWriter = null; }
      }
    }

    /// <summary>
    /// Builds the shared Add, Remove, Run and Properties menu. A null treeNode wires the list-view
    /// handlers, which act on the selected row; otherwise the tree handlers act on the selected
    /// node.
    /// </summary>
    private ContextMenu MakeMenu(TreeNode treeNode)
    {
      ContextMenu ctxMenu = new ContextMenu();

      Veldaren.GuiEx.MenuItemEx mnuItemAdd = new Veldaren.GuiEx.MenuItemEx();
      mnuItemAdd.Text = "Add task";
      mnuItemAdd.Icon = (Bitmap)IconsHolder.Icons.Images[6];
      mnuItemAdd.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;

      Veldaren.GuiEx.MenuItemEx mnuItemRemove = new Veldaren.GuiEx.MenuItemEx();
      mnuItemRemove.Text = "Remove task";
      mnuItemRemove.Icon = (Bitmap)IconsHolder.Icons.Images[10];
      mnuItemRemove.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;

      Veldaren.GuiEx.MenuItemEx mnuItemSeparator1 = new Veldaren.GuiEx.MenuItemEx();
      mnuItemSeparator1.Text = "-";
      mnuItemSeparator1.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;

      Veldaren.GuiEx.MenuItemEx mnuItemRun = new Veldaren.GuiEx.MenuItemEx();
      mnuItemRun.Text = "Run task";
      mnuItemRun.Icon = (Bitmap)IconsHolder.Icons.Images[12];
      mnuItemRun.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;

      Veldaren.GuiEx.MenuItemEx mnuItemSeparator2 = new Veldaren.GuiEx.MenuItemEx();
      mnuItemSeparator2.Text = "-";
      mnuItemSeparator2.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;

      Veldaren.GuiEx.MenuItemEx mnuItemProperties = new Veldaren.GuiEx.MenuItemEx();
      mnuItemProperties.Text = "Properties";
      mnuItemProperties.Icon = (Bitmap)IconsHolder.Icons.Images[11];
      mnuItemProperties.MenuStyle = Veldaren.GuiEx.IconMenuStyle.OfficeXP;

      mnuItemAdd.Click += new EventHandler(this.OnAddingNewTask);

      if(treeNode == null)
      {
        mnuItemRemove.Click     += new EventHandler(this.OnRemoveTask_LV);
        mnuItemRun.Click        += new EventHandler(this.OnRunTask_LV);
        mnuItemProperties.Click += new EventHandler(this.OnShowProperties_LV);

        bool hasItems = listOfTasks.SelectedIndices.Count > 0;
        // Without a selected row, only Add stays enabled, matching the button states set in
        // listOfTasks_SelectedIndexChanged.
        mnuItemProperties.Enabled = mnuItemRemove.Enabled = mnuItemRun.Enabled =  hasItems;
      }
      else
      {
        mnuItemRemove.Click     += new EventHandler(this.OnRemoveTask_TV);
        mnuItemRun.Click        += new EventHandler(this.OnRunTask_TV);
        mnuItemProperties.Click += new EventHandler(this.OnShowProperties_TV);

        bool isRoot = rootNode == treeNode;

        mnuItemRun.Enabled = mnuItemRemove.Enabled  = !isRoot;
        mnuItemProperties.Enabled = !isRoot;
      }

      ctxMenu.MenuItems.Add(mnuItemAdd);
      ctxMenu.MenuItems.Add(mnuItemRemove);
      ctxMenu.MenuItems.Add(mnuItemSeparator1);
      ctxMenu.MenuItems.Add(mnuItemRun);
      ctxMenu.MenuItems.Add(mnuItemSeparator2);
      ctxMenu.MenuItems.Add(mnuItemProperties);

      return ctxMenu;
    }

    /// <summary>
    /// Returns false after showing a message for the first check that fails, in this order: null
    /// item, empty name, no selected group lists, duplicate name. The name comparison ignores case
    /// and skips position idx, the task being edited; a new task passes -1 so every stored task is
    /// compared. Example: renaming the task at index 2 from "News" to "news" passes because index 2
    /// is skipped, but adding a new "NEWS" fails.
    /// </summary>
    internal bool CheckTask(TaskViewItem taskItem, bool checkExistence, int idx)
    {
      bool ok = true;

      if(taskItem == null)
      {
        MessageBox.Show(this, "Task was not completed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      if (taskItem.TaskName == null || taskItem.TaskName.Length <= 0)
      {
        MessageBox.Show(this, "You must specify the name for the task", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      else if (taskItem.Task.GroupsItems == null || taskItem.Task.GroupsItems.Length <= 0)
      {
        // The message differs depending on whether any group lists exist at all or the user simply
        // selected none.
        bool noListsYet = GroupsListsView.groupViewItems.Count <=0;
        string txt = string.Empty;

        if( noListsYet )
          txt = "You have not any groups lists prepared, You \r\ncan add they at Management Tree node: \r\n\"News groups lists\".\r\n";
        else
          txt = "You must select at least one list of news groups";

        MessageBox.Show(this, txt, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }
      else if(checkExistence)
      {
        bool exists = false;

        int _idx = 0;
        foreach(TaskViewItem item in TasksMControl.tasksList)
        {
          if(idx != _idx && item.TaskName.ToLower() == taskItem.TaskName.ToLower())
          {
            exists = true;
            break;
          }
          _idx ++;
        }

        if(exists)
        {
          MessageBox.Show(this, "Task with specified name already exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
      }

      return ok;
    }

    /// <summary>
    /// Blocks adding a task until at least one groups list exists. It moves the tree selection to
    /// the node before the root and tells the user to create lists first.
    /// </summary>
    internal void OnAddingNewTask(object sender, System.EventArgs evArg)
    {
      if( GroupsListsView.groupViewItems.Count <= 0)
      {
        this.rootNode.TreeView.SelectedNode = rootNode.PrevNode;
        MessageBox.Show("Please define your News Groups list(s) using button 'Add'", "Information");
        return;
      }

      else
      { 
        try
        {
          ArrayList names = new ArrayList();
          foreach(GroupsListViewItem item in GroupsListsView.groupViewItems)
            names.Add(item.Name);

          TaskPropsForm tPropsForm = new TaskPropsForm();
          tPropsForm.AddGroupsList(names);

          TaskViewItem taskItem = null;

          // Reopens the dialog until the entered task passes CheckTask or the user closes it
          // without accepting. Accepted is reset before each showing, so a cancel ends the loop.
          bool allIsWrong = true;
          do
          {
            tPropsForm.Accepted = false;

            tPropsForm.ShowDialog(this);

            if(tPropsForm.Accepted)
            {
              taskItem = tPropsForm.TaskItem;
              allIsWrong = ! CheckTask(taskItem, true, -1);
            }
            else
              break;

          } while(allIsWrong);

          if(tPropsForm.Accepted)
          {
            AcceptData(taskItem);
            // Closing the dialog with Run both stores the task and queues it immediately.
            if(tPropsForm.CloserAgent == TaskPropsForm.ClosedBy.Run)
              SpidingManager.AddTask(taskItem);
          }
        }
        catch{}

        // Runs even when the dialog was cancelled or an exception was swallowed, rewriting the
        // file as it stands.
        SaveData();
      }
    }

    /// <summary>
    /// Appends the task to the tree, the list, tasksList and the XML root in the same call, so the
    /// new entry gets the same last index in all four. The caller must save afterwards.
    /// </summary>
    internal void AcceptData(TaskViewItem taskItem)
    {
      SuccessorCrutch.IsSucceed = true;

      TreeNode node = new TreeNode();
      node.Text = taskItem.TaskName;
      node.ImageIndex = 7;
      node.SelectedImageIndex = 7;

      this.rootNode.Nodes.Add(node);
      this.rootNode.Expand();

      ListViewItem item = new ListViewItem();
      item.Text = taskItem.TaskName;
      item.ImageIndex = 7;
      item.SubItems.Add(taskItem.TaskDate);
      item.SubItems.Add(taskItem.Description.Replace("\r\n", " "));

      listOfTasks.Items.Add(item);

      TasksMControl.tasksList.Add(taskItem);

      XmlElement elem = xmlDoc.CreateElement(TasksMControl.XmlSpcs.TaskEntry.ToString());
      elem.SetAttribute(TasksMControl.XmlSpcs.Date.ToString(), taskItem.TaskDate);
      // The raw description, line breaks included, goes to the file; only the list row shows the
      // flattened form.
      elem.SetAttribute(TasksMControl.XmlSpcs.Description.ToString(), taskItem.Description);
      elem.SetAttribute(TasksMControl.XmlSpcs.Name.ToString(), taskItem.TaskName);
      elem.SetAttribute(TasksMControl.XmlSpcs.B64Data.ToString(), ReSerializator.Serialize(taskItem.Task));
      elem.SetAttribute(TasksMControl.XmlSpcs.SrcDir.ToString(), taskItem.SrcFolder);

      xmlDoc.DocumentElement.AppendChild(elem);
    }

    /// <summary>
    /// Deletes the task whose tree node is selected. The node's Index is its position under the
    /// root, which is also its index in the list, in tasksList and in the XML.
    /// </summary>
    private void OnRemoveTask_TV(object sender, System.EventArgs evArg)
    {
      try
      {
        int idx = this.rootNode.TreeView.SelectedNode.Index;

        DialogResult result = 
          MessageBox.Show(this, "Are You sure You want to delete task:\n"
          +"\""+this.rootNode.TreeView.SelectedNode.Text+"\"", "Removing task...", MessageBoxButtons.YesNoCancel);

        // Both No and Cancel leave everything untouched.
        if( result != DialogResult.Yes )
          return;

        this.rootNode.Nodes[idx].Remove();
        this.listOfTasks.Items.RemoveAt(idx);
        TasksMControl.tasksList.RemoveAt(idx);

        XmlElement xElm = (XmlElement)TasksMControl.xmlDoc.DocumentElement.ChildNodes[idx];
        TasksMControl.xmlDoc.DocumentElement.RemoveChild(xElm);
        SaveData();
      }
      catch{}
    }

    /// <summary>
    /// Deletes the first selected row's task. An empty selection throws on SelectedItems[0] and the
    /// catch turns that into no action.
    /// </summary>
    private void OnRemoveTask_LV(object sender, System.EventArgs evArg)
    {
      try
      {
        ListViewItem item = listOfTasks.SelectedItems[0];

        DialogResult result = 
          MessageBox.Show(this, "Are You sure You want to delete task:\n"
          +"\""+item.Text+"\"", "Removing task...", MessageBoxButtons.YesNoCancel);

        if( result != DialogResult.Yes )
          return;

        // The index is read before the row is removed, because a removed item no longer has a
        // position in the list.
        int idx = item.Index;

        item.Remove();
        TasksMControl.tasksList.RemoveAt(idx);

        this.rootNode.Nodes[idx].Remove();
        XmlElement xElm = (XmlElement)TasksMControl.xmlDoc.DocumentElement.ChildNodes[idx];
        TasksMControl.xmlDoc.DocumentElement.RemoveChild(xElm);
        SaveData();
      }
      catch{}
    }

    /// <summary>
    /// Edits the task of the selected tree node and then rewrites the file.
    /// </summary>
    private void OnShowProperties_TV(object sender, System.EventArgs evArg)
    {
      try
      {
        int idx = this.rootNode.TreeView.SelectedNode.Index;
        EditTask(idx);
        SaveData();
      }
      catch{}
    }

    private void OnShowProperties_LV(object sender, System.EventArgs evArg)
    {
      try
      {
        int idx = listOfTasks.SelectedIndices[0];
        EditTask(idx);
        SaveData();
      }
      catch{}
    }

    /// <summary>
    /// Shows the properties dialog for the task at idx and, once the input passes CheckTask, writes
    /// the changes back to all four stores at that index.
    /// </summary>
    private void EditTask(int idx)
    {
      TaskViewItem taskItem = (TaskViewItem)TasksMControl.tasksList[idx];

      ArrayList names = new ArrayList();
      foreach(GroupsListViewItem item in GroupsListsView.groupViewItems)
        names.Add(item.Name);

      TaskPropsForm tPropsForm = new TaskPropsForm();
      tPropsForm.AddGroupsList(names);

      bool allIsWrong = true;
      do
      {
        tPropsForm.Accepted = false;
        // The task is loaded again on each pass, and after a failed check taskItem holds the
        // user's rejected input, so the dialog reopens showing what was typed rather than the
        // stored values.
        tPropsForm.LoadTaskItem(taskItem);
        tPropsForm.ShowDialog(this);

        if(tPropsForm.Accepted)
        {
          taskItem = tPropsForm.TaskItem;
          allIsWrong = ! CheckTask(taskItem, true, idx);
        }
        else
          break;

      } while(allIsWrong);

      if(tPropsForm.Accepted)
      {
        // Stores are updated only when the dialog reports that something should be saved; a Run
        // close can still queue the task without changing it.
        if(tPropsForm.ShouldSave)
        {
          TreeNode node = this.rootNode.Nodes[idx];
          node.Text = taskItem.TaskName;
          node.ImageIndex = 7;
          node.SelectedImageIndex = 7;

          ListViewItem item = this.listOfTasks.Items[idx];
          item.Text = taskItem.TaskName;
          item.ImageIndex = 7;
          // Sub-item 1 holds the date column and sub-item 2 the description column, in the column
          // order set in InitializeComponent.
          item.SubItems[1] = new ListViewItem.ListViewSubItem(item, taskItem.TaskDate);
          item.SubItems[2] = new ListViewItem.ListViewSubItem(item, taskItem.Description.Replace("\r\n", " "));

          TasksMControl.tasksList[idx] = taskItem;

          XmlElement elem = (XmlElement)TasksMControl.xmlDoc.DocumentElement.ChildNodes[idx];
          elem.SetAttribute(TasksMControl.XmlSpcs.Date.ToString(), taskItem.TaskDate);
          elem.SetAttribute(TasksMControl.XmlSpcs.Description.ToString(), taskItem.Description);
          elem.SetAttribute(TasksMControl.XmlSpcs.Name.ToString(), taskItem.TaskName);

          elem.SetAttribute(TasksMControl.XmlSpcs.SrcDir.ToString(), taskItem.SrcFolder);
          elem.SetAttribute(TasksMControl.XmlSpcs.B64Data.ToString(), ReSerializator.Serialize(taskItem.Task));
        }

        if(tPropsForm.CloserAgent == TaskPropsForm.ClosedBy.Run)
        {
          try
          {
            SpidingManager.AddTask(taskItem);
          }
          catch(Exception e)
          {
            // Queueing errors are shown to the user here, while the rest of the edit keeps its
            // changes.
            MessageBox.Show(e.StackTrace + '\n' + e.Message);
          }
        }
      }
    }

    private void OnRunTask_LV(object sender, System.EventArgs evArg)
    {
      RunTaskByName(listOfTasks.SelectedItems[0].Text);
    }

    private void OnRunTask_TV(object sender, System.EventArgs evArg)
    {
      RunTaskByName(rootNode.TreeView.SelectedNode.Text);
    }

    /// <summary>
    /// Queues the first task whose name matches without regard to case; CheckTask keeps names
    /// unique this way, so at most one task can match. An unknown name does nothing.
    /// </summary>
    internal void RunTaskByName(string taskName)
    {
      foreach(TaskViewItem item in TasksMControl.tasksList)
        if(item.TaskName.ToLower() == taskName.ToLower())
      { 
        SpidingManager.AddTask(item);
        return;
      }
    }

    private void btnRemove_Click(object sender, System.EventArgs e)
    {
      // The toolbar buttons reuse the list-view menu handlers, which act on the current row
      // selection.
      OnRemoveTask_LV(null, null);
    }

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
      OnAddingNewTask(null, null);
    }

    private void btnRun_Click(object sender, System.EventArgs e)
    {
      OnRunTask_LV(null, null);
    }

    private void btnProperties_Click(object sender, System.EventArgs e)
    {
      OnShowProperties_LV(null, null);
    }

    private void listOfTasks_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      try
      {
        // Remove, Run and Properties need a selected row, so they follow the selection count.
        bool hasItems = listOfTasks.SelectedIndices.Count > 0;
        btnProperties.Enabled = btnRemove.Enabled = btnRun.Enabled =  hasItems;
      }
      catch{}
    }

    private void btnWizard_Click(object sender, System.EventArgs e)
    {
      // Requires the grandparent control to be a NewsSpiderControl; any other host makes the cast
      // throw.
      NewsSpiderControl.WizardRunner((NewsSpiderControl)this.Parent.Parent);
    }

    private void lHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      // Opens the task manager topic in the compiled help file, found by its relative name.
      System.Windows.Forms.Help.ShowHelp(this, "NGEhelp.chm", "/Introduction/TasksManager.html");
    }
  }
}
