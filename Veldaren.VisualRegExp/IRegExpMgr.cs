namespace Veldaren.VisualRegExp
{
	/// <summary>
	///IRegExpMgr provides access to a regular expression and its Xml form. 
	///Property
	/// 1. Accepted
	/// 2. IgnoreCase
	/// 3. RegExpData
	/// 4. XmlData
	/// 
	/// e.g. in vb
	///dim objRegExpMgr as IRegExpMgr
	/// 
	/// </summary>
	/// 
	
	public interface IRegExpMgr
	{

        /// <summary>
        /// Determine whether the user accepted the expression.
        /// </summary>
        bool Accepted
        {
            // Read after the editor closes to decide whether RegExpData should be used.
            get;
        }

        /// <summary>
        /// Determine whether ignore case search word. 
        /// </summary>
        bool IgnoreCase
        {
            get;
        }

        /// <summary>
        /// Return the whole regular expression.
        /// </summary>
		string RegExpData	
		{
			get ;
		}

        /// <summary>
        /// Set/Get xml-formated data to denote regular expression.
        /// 
        /// </summary>
      	string XmlData
		{
			
			// Setting XmlData is expected to replace the tree the expression is built from.
			get ;
			set ;
		}
	}
}
