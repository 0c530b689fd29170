/*
 * Turns the XML term tree into regular expression text. A leaf term keeps a Base64 string in its
 * Value attribute, which ReSerializator restores into a word, character range, character list or
 * number, and GetReFrom converts that into a pattern with a quantifier and word-boundary anchors.
 * Logical terms are evaluated recursively by GetTermData: non-empty child results are joined by
 * the connector for the logical type and wrapped in the prologue and trailer parentheses. The
 * static AdvChars flag is shared by every Term and is read while list and range classes are built.
 */
using System;
using System.Xml;   //XmlDocument
using System.Text.RegularExpressions;   // Regular Expressions


namespace Veldaren.VisualRegExp
{
    #region Word Types
    /// <summary>
    /// Settings common to every word type: how often it repeats and whether it is anchored to word
    /// boundaries. Being [Serializable], these fields travel with the subclass through
    /// BinaryFormatter.
    /// </summary>
    [Serializable]
    abstract class WType
    {
        internal Quantifier Qter
        {
            set { this.qter = value; }
            get { return this.qter; }
        }
        internal int N
        {
            set
            {
                this.n = value;
            }
            get
            {
                return this.n;
            }
        }
        internal int M
        {
            set
            {
                this.m = value;
            }
            get
            {
                return this.m;
            }
        }
        internal WordAlignment WAlign
        {
            set { this.wAlign = value; }
            get { return this.wAlign; }
        }
        /// <summary>
        /// The defaults give one-or-more repetition with no anchoring. N and M are read only for
        /// AtLeastN and NotLessN_NotMoreM; for example, N=2 and M=5 yield {2,5}.
        /// </summary>
        protected Quantifier qter = Quantifier.OneOrMore;
        protected int n = 1;
        protected int m = 65525;    //Maximal value permissible for quantifier.
        protected WordAlignment wAlign = WordAlignment.NonAligned;
    }

    /// <summary>
    /// Literal text that GetReFrom escapes whole, so "a.b" becomes a\.b and the dot matches only
    /// itself.
    /// </summary>
    [Serializable]
    sealed class wWord : WType
    {
        internal string sWord
        {
            set
            {
                this.seword = value;    
            }
            get
            {
                return this.seword; 
            }
        }
        private string seword = String.Empty;
    }

    [Serializable]
    sealed class wXRange : WType
    {   //Range of chars between given ones.
        internal string FirstChar
        {
            set { this.frstChar = value; }
            get { return this.frstChar; }
        }
        internal string LastChar
        {
            set { this.lastChar = value; }
            get { return this.lastChar; }
        }
        /// <summary>
        /// Only the first character of each string is used, and the two may be given in either
        /// order.
        /// </summary>
        private string frstChar = String.Empty;
        private string lastChar = String.Empty;
    }

    [Serializable]
    sealed class wXList : WType
    { //Only specific set of chars, list all of them in any order.
        internal string[] Strings
        {
            set { this.arStrs = value; }
            get { return this.arStrs; }
        }
        /// <summary>
        /// Each string is escaped into one shared character class. A null array makes the foreach
        /// in GetReFrom throw, and Evaluate turns that into an empty result.
        /// </summary>
        private string[] arStrs = null;
    }

    [Serializable]
    sealed class wNumber : WType
    {
        /// <summary>
        /// Selects the pattern: uDef matches NumberValue literally, while aInt and aFloat use
        /// generic signed patterns and ignore NumberValue.
        /// </summary>
        private ReNumberType numType;
        internal ReNumberType NumberType
        {
            set { this.numType = value; }
            get { return this.numType; }
        }
        internal string NumberValue
        {
            set { this.numValue = value; }
            get { return this.numValue; }
        }
        private string numValue = String.Empty;
    }
    #endregion

    #region Terms

    /// <summary>
    /// Term within node at tree.
    /// </summary>
    sealed class Term
    {
        private XmlElement xElem = null;
        /// <summary>
        /// Static, so one setting applies to every Term. When true, list and range classes also
        /// accept carriage return, tab and newline.
        /// </summary>
        static bool advChars = true;

        internal Term(XmlElement xElem)
        {
            this.xElem = xElem;
        }

        #region Evalute term

        internal static bool AdvChars
        {
            set { advChars = value; }
            get { return advChars; }
        }

        //Evaluate whole expression
        internal string Evaluate()
        {
            string reExp = String.Empty;
            try
            {
                string nodeType = this.xElem.GetAttribute(TreeXmlizer.sType);
                if (nodeType == TreeNodeType.Logical.ToString())
                    reExp = GetTermData(this.xElem);
                else if (nodeType == TreeNodeType.Text.ToString())
                    reExp = GetReFrom(this.xElem);
            }
            catch
            {
                reExp = string.Empty;
            }
            return reExp;
        }

        //Gets text for logical terms
        private string GetTermData(XmlElement elem)
        {
            string reExp = String.Empty;

            string logicalType = elem.GetAttribute(TreeXmlizer.sValue);

            foreach (XmlElement childElem in elem.ChildNodes)
            {
                Term childTerm = new Term(childElem);
                string childExp = childTerm.Evaluate();
                if (reExp.Length > 0 && childExp.Length > 0)
                    reExp += Term.TermConnector.GetFor(logicalType);
                reExp += childExp;
            }

            //Add term prologue/trailler to define term evaluation sequences.
            if (reExp.Length > 0)
            {
                reExp = Term.TermPrologue.GetFor(logicalType) + reExp;
                reExp += Term.TermTrailer.GetFor(logicalType);
            }

            return reExp;
        }

        //Gets text for textual terms.
        private string GetReFrom(XmlElement elem)
        {
            bool isNegativeRange = false;
            //Check for leading term, set the negation if the parent term is a Not term.
            XmlElement parent = (XmlElement)elem.ParentNode;
            if (parent != null)
            {
                string parenType = parent.GetAttribute(TreeXmlizer.sValue);
                if (parenType == LogicalNodeType.Not.ToString())
                    isNegativeRange = true;
            }
            string reExp = String.Empty;
            string serStr = elem.GetAttribute(TreeXmlizer.sValue);
            object deser = ReSerializator.DeSerialize(serStr);
            if (deser is wWord)
            {   //Escaped for every symbol.
                wWord wWord = (wWord)deser;
                reExp = Regex.Escape(wWord.sWord);
            }
            else
                if (deser is wNumber)
                {
                    wNumber number = (wNumber)deser;
                    switch (number.NumberType)
                    {
                        case ReNumberType.uDef:
                            reExp = Regex.Escape(number.NumberValue);
                            break;
                        case ReNumberType.aInt:
                            // aInt matches "42", "-42" and "+7"; aFloat also matches "-3." and
                            // "+3.14".
                            reExp = @"[+-]?\d+";
                            break;
                        case ReNumberType.aFloat:
                            reExp = @"[+-]?\d+\.?\d*";
                            break;
                    }
                }
                else
                    if (deser is wXList)
                    {
                        wXList list = (wXList)deser;
                        foreach (string str in list.Strings)
                        {
                            // The bracket and optional caret are added only before the first
                            // string, so an empty Strings array leaves reExp empty and produces no
                            // class.
                            if (reExp.Length <= 0)
                            {
                                reExp += @"[";
                                reExp += isNegativeRange ? @"^" : string.Empty;
                            }
                            // Escape leaves "-" and "]" as they are, which inside the brackets would
                            // make a range or close the class.
                            reExp += Regex.Escape(str).Replace("-", @"\-").Replace("]", @"\]");
                        }
                        // Example with strings "a" and "-", negation on and AdvChars off: [^a\-].
                        // With AdvChars on, literal CR, tab and newline characters go inside the
                        // class before the closing bracket.
                        if (reExp.Length > 0)
                            reExp += (advChars ? "\r\t\n" : "") + @"]";
                    }
                    else
                        if (deser is wXRange)
                        {
                            wXRange range = (wXRange)deser;
                            string fChar = String.Empty;
                            string lChar = String.Empty;
                            // FirstChar "z" and LastChar "a" are ordered into [a-z]. An empty
                            // string throws here, and Evaluate returns an empty result.
                            char fCh = range.FirstChar[0];
                            char lCh = range.LastChar[0];
                            fChar = (fCh < lCh ? fCh : lCh).ToString();
                            lChar = (fCh > lCh ? fCh : lCh).ToString();
                            // A last character "]" is escaped, or it would close the class.
                            reExp = @"[" + (isNegativeRange ? @"^" : string.Empty)
                                + Regex.Escape(fChar) + "-" + Regex.Escape(lChar).Replace("]", @"\]")
                                    + (advChars ? "\r\t\n" : "") + @"]";
                        }
            // Only lists and ranges get a quantifier, wrapped in a group: [ab] with AtLeastN and
            // N=3 becomes ([ab]){3,}. Words and numbers are emitted once whatever Qter holds.
            // ZeroOrOne uses the lazy form ??, which prefers zero occurrences.
            if (deser is wXList || deser is wXRange)
            {   //Have range of characters for occurance
                WType tempWt = (WType)deser;
                switch (tempWt.Qter)
                {
                    case Quantifier.ZeroOrOne:
                        reExp = @"(" + reExp + @")??";
                        break;
                    case Quantifier.ZeroOrMore:
                        reExp = @"(" + reExp + @")*";
                        break;
                    case Quantifier.OneOrMore:
                        reExp = @"(" + reExp + @")+";
                        break;
                    case Quantifier.AtLeastN:
                        reExp = @"(" + reExp + @"){"
                            + tempWt.N + @",}";
                        break;
                    case Quantifier.NotLessN_NotMoreM:
                        reExp = @"(" + reExp + @"){"
                            + tempWt.N + @"," + tempWt.M + @"}";
                        break;
                }
            }
            // Anchoring applies to every word type after any quantifier; for example, Complete
            // around "cat" gives \bcat\b.
            WType wt = (WType)deser;
            switch (wt.WAlign)
            {
                case WordAlignment.Begin:
                    reExp = @"\b" + reExp;
                    break;
                case WordAlignment.End:
                    reExp += @"\b";
                    break;
                case WordAlignment.Complete:
                    reExp = @"\b" + reExp + @"\b";
                    break;
            }
            return reExp;
        }
        #endregion

        #region Generate Connectors and Prologue/Trailers
        //Separators
        sealed class TermConnector
        {   //In general not connector
            const string Not = "";
            //
            const string Near = "(.|\n){0,}";
            //In general connector duties
            const string Or = @"|";
            const string And = @"";

            /// <summary>
            /// Takes the LogicalNodeType name, and an unrecognized name gets an empty connector.
            /// And and Not join children directly, Or alternates them, and Near allows any run of
            /// characters, newlines included, between them.
            /// </summary>
            internal static string GetFor(string termType)
            {
                string sToReturn = string.Empty;

                switch (termType)
                {
                    case "Or":
                        sToReturn = Or;
                        break;
                    case "Near":
                        sToReturn = Near;
                        break;
                    case "And":
                        sToReturn = And;
                        break;
                    case "Not":
                        sToReturn = Not;
                        break;
                }
                return sToReturn;
            }
        }

        //Prologue and Traillers.
        #region Prologue and Trailer

        sealed class TermTrailer
        {   //In general not connector
            const string Not = @")";
            //
            const string Near = @")";
            //In general connector duties
            const string Or = @")";
            const string And = @")";

            /// <summary>
            /// Each of the four known types closes with ")" and an unknown type gets nothing,
            /// matching TermPrologue so the group stays balanced.
            /// </summary>
            internal static string GetFor(string termType)
            {
                string sToReturn = string.Empty;

                switch (termType)
                {
                    case "Or":
                        sToReturn = Or;
                        break;
                    case "Near":
                        sToReturn = Near;
                        break;
                    case "And":
                        sToReturn = And;
                        break;
                    case "Not":
                        sToReturn = Not;
                        break;
                }
                return sToReturn;
            }
        }

        sealed class TermPrologue
        {   //In general not connector
            const string Not = @"(";
            //
            const string Near = @"(";
            //In general connector duties
            const string Or = @"(";
            const string And = @"(";

            /// <summary>
            /// Each of the four known types opens with "(", so GetTermData wraps every non-empty
            /// logical term in one group.
            /// </summary>
            internal static string GetFor(string termType)
            {
                string sToReturn = string.Empty;

                switch (termType)
                {
                    case "Or":
                        sToReturn = Or;
                        break;
                    case "Near":
                        sToReturn = Near;
                        break;
                    case "And":
                        sToReturn = And;
                        break;
                    case "Not":
                        sToReturn = Not;
                        break;
                }
                return sToReturn;
            }
        }
        #endregion
        #endregion
    }

    #endregion
}
