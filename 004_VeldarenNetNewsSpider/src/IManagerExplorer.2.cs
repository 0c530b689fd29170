/*
 * Receives a root TreeNode, then runs ExCommand values against nodes and returns an untyped
 * result.
 */
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Description of IManagerExplorer interface.
	/// </summary>
	internal interface IManagerExplorer
	{
		void SetRootNode(TreeNode treeNode);
		object ExecuteCmd(TreeNode treeNode, ExCommand cmd);
	}
}
