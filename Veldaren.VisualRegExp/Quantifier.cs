namespace Veldaren.VisualRegExp
{
    internal enum Quantifier
	{

		/// <summary>
		/// ZeroOrMore is 0, so an unset value means ZeroOrMore.
		/// </summary>
		ZeroOrMore = 0 ,
		OneOrMore,
		ZeroOrOne, 
	    /// <summary>
        /// At Least N times repeat.
        /// </summary>
		AtLeastN, 
			/// <summary>
        /// At least N and at most M times repeat.
        /// </summary>
		NotLessN_NotMoreM ,


	}
}
