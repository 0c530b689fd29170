/*
 * Defines the contract between the navigation tree and the panels it hosts. The tree first hands a
 * panel its root node through SetRootNode. After that it forwards node clicks and menu requests
 * through ExecuteCmd, tagged with an ExCommand.
 */
using System.Windows.Forms;

namespace Veldaren.Net.NewsSpider
{
	/// <summary>
	/// Tells ExecuteCmd what to do. Select brings the panel forward and syncs its selection.
	/// ShowMenu asks for a context menu, which comes back as the returned object.
	/// </summary>
	internal enum ExCommand
	{
		Select   = 0,
		ShowMenu = 1
	}

	/// <summary>
	/// Данный интерфейс предназначен для дальнейшего формирования иконок
	/// для TreeView в постоянно разрастающимся Explorer.
	/// Каждый элемент узла дерева отнесен к тому или иному элементу GUI.
	/// Для корректного отображения кэшируемой информации в дереве
	/// необходимо, чтобы внутренние дочерние ветви узла расширений были так же
	/// отнесены к данному интерфейсу.
	/// </summary>
	internal interface IManagerExplorer
	{
		/// <summary>
		/// Метод, обеспечивающий перевод GUI, в случае его выбора, на
		/// передний план
		/// </summary>
		/// <param name="treeNode">
		/// Узел дерева, соответствующий данному Control-у
		/// </param>
		void SetRootNode(TreeNode treeNode);

		/// <summary>
		/// Обработчик комманд носящих более глобальный характер, будь то клик
		/// по иконке дерева, или спецефичная комманда из списка ThisCmd
		/// </summary>
		/// <param name="treeNode">
		/// Текущий TreeNode дерева (может отсутствовать)
		/// </param>
		/// <param name="cmd">
		/// Команда, указывающая на тип дейсвтия с текущим элеменетом дерева
		/// </param>
		/// <returns>Реакция элемента на команду</returns>
		object ExecuteCmd(TreeNode treeNode, ExCommand cmd);
	}
}
