using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Veldaren.VisualRegExp;
using Xunit;

namespace Veldaren.Tests
{
    // The XML tests build the maker's document through TreeXmlizer, as the dialog's buttons do.
    // The dialog tests open VisualRegExpMaker itself and need an X display (run under xvfb-run).
    public class VisualRegExpTests
    {
        static XmlElement Logical(TreeXmlizer tx, string path, LogicalNodeType type)
        {
            return tx.InsertNewElement(path, TreeNodeType.Logical, type, string.Empty, type.ToString());
        }

        static XmlElement Text(TreeXmlizer tx, string path, WType term)
        {
            return tx.InsertNewElement(path, TreeNodeType.Text, LogicalNodeType.Not, ReSerializator.Serialize(term), "t");
        }

        static wWord Word(string s) { wWord w = new wWord(); w.sWord = s; return w; }

        static wXList List(params string[] chars) { wXList l = new wXList(); l.Strings = chars; return l; }

        static wXRange Range(string f, string l) { wXRange r = new wXRange(); r.FirstChar = f; r.LastChar = l; return r; }

        static string Generate(TreeXmlizer tx, bool advChars, bool ignoreCase)
        {
            RegExpGenerator.AdvChars = advChars;
            RegExpGenerator.IgnoreCase = ignoreCase;
            return RegExpGenerator.GenerateRegExp(tx.Document);
        }

        // Near(And(word "price", any integer), word "USD")
        static TreeXmlizer PriceDoc()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Logical(tx, "0", LogicalNodeType.Near);
            Logical(tx, "0.0", LogicalNodeType.And);
            Text(tx, "0.0.0", Word("price"));
            wNumber n = new wNumber();
            n.NumberType = ReNumberType.aInt;
            Text(tx, "0.0.1", n);
            Text(tx, "0.1", Word("USD"));
            return tx;
        }

        [Fact]
        public void WordsNumbersAndNear_GivePattern()
        {
            string re = Generate(PriceDoc(), true, false);

            Assert.Equal(@"((price[+-]?\d+)(.|" + "\n" + "){0,}USD)", re);
            Assert.Matches(re, "price-42 today,\nin USD");
            Assert.DoesNotMatch(re, "price USD");
            Assert.DoesNotMatch(re, "USD price42");
        }

        [Fact]
        public void OrOverListAndRange_TakesQuantifiersAndAlignment()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Logical(tx, "0", LogicalNodeType.Or);
            wXList xy = List("x", "y");
            xy.Qter = Quantifier.AtLeastN;
            xy.N = 3;
            Text(tx, "0.0", xy);
            wXRange digits = Range("9", "0");
            digits.WAlign = WordAlignment.Complete;
            Text(tx, "0.1", digits);

            string re = Generate(tx, false, false);

            Assert.Equal(@"(([xy]){3,}|\b([0-9])+\b)", re);
            Assert.Matches(re, "a yxy b");
            Assert.Matches(re, "room 42 left");
            Assert.DoesNotMatch(re, "xy a42b");
        }

        [Fact]
        public void NotNegatesItsRange()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Logical(tx, "0", LogicalNodeType.Not);
            Text(tx, "0.0", Range("a", "z"));

            string re = "^" + Generate(tx, false, false) + "$";

            Assert.Matches(re, "123");
            Assert.DoesNotMatch(re, "1b3");
        }

        [Fact]
        public void ListHoldingDashOrBracket_IsNoRange()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Text(tx, "0", List("a", "-", "z", "]"));

            string re = "^" + Generate(tx, false, false) + "$";

            Assert.Matches(re, "a-z]");
            Assert.DoesNotMatch(re, "b");
        }

        [Fact]
        public void RangeEndingInBracket_KeepsItsClass()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Text(tx, "0", Range("]", "A"));

            string re = "^" + Generate(tx, false, false) + "$";

            Assert.Matches(re, "Z]");
            Assert.DoesNotMatch(re, "a");
        }

        [Fact]
        public void AdvancedOptions_IgnoreCaseAndSpecialChars()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Logical(tx, "0", LogicalNodeType.And);
            Text(tx, "0.0", Word("ab"));
            Text(tx, "0.1", List("c"));

            Assert.Matches(Generate(tx, true, true), "AB\nc");
            Assert.DoesNotMatch(Generate(tx, false, false), "AB\nc");
            Assert.Matches(Generate(tx, true, false), "ab\nc");
            Assert.DoesNotMatch(Generate(tx, false, false), "ab\nc");
        }

        [Fact]
        public void DeletedTerms_LeaveThePattern()
        {
            TreeXmlizer tx = PriceDoc();

            tx.RemoveElement("0.0");
            Assert.Equal(@"(USD)", Generate(tx, true, false));

            tx.RemoveAll();
            Assert.Equal(string.Empty, Generate(tx, true, false));
        }

        [Fact]
        public void BadTermData_GivesEmptyTerm()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Logical(tx, "0", LogicalNodeType.Or);
            tx.InsertNewElement("0.0", TreeNodeType.Text, LogicalNodeType.Not, "not base64", "t");
            Text(tx, "0.1", Word("ok"));

            Assert.Equal("(ok)", Generate(tx, true, false));
        }

        [Fact]
        public void EmptyLaterTerm_AddsNoAlternative()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Logical(tx, "0", LogicalNodeType.Or);
            Text(tx, "0.0", Word("ok"));
            Text(tx, "0.1", Range("a", ""));
            Logical(tx, "0.2", LogicalNodeType.Not);

            string re = Generate(tx, true, false);

            Assert.Equal("(ok)", re);
            Assert.DoesNotMatch(re, "nothing here");
        }

        // ---- the dialog (needs a display) ----

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // Answers the next modal window that opens over the maker, as a user would.
        static void WhenModal(Action<Form> answer)
        {
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                Form top = Application.OpenForms[Application.OpenForms.Count - 1];
                if (top is VisualRegExpMaker)
                    return;
                t.Stop();
                answer(top);
            };
            t.Start();
        }

        static void Press(Control owner, string text)
        {
            foreach (Control c in owner.Controls)
            {
                if (c is Button && c.Text.Replace("&", "") == text)
                {
                    ((Button)c).PerformClick();
                    return;
                }
                Press(c, text);
            }
        }

        [Fact]
        public void Dialog_AcceptsAndReopensTheSameTree()
        {
            string xml = PriceDoc().Document.OuterXml;

            VisualRegExpMaker maker = new VisualRegExpMaker();
            IRegExpMgr mgr = maker;
            mgr.XmlData = xml;
            maker.Show();
            TreeView tree = Field<TreeView>(maker, "mainTree");
            Assert.Equal("Near", tree.Nodes[0].Text);
            Assert.Equal(2, tree.Nodes[0].Nodes.Count);
            Assert.Equal(2, tree.Nodes[0].Nodes[0].Nodes.Count);

            // The buttons follow the selection: a number cannot be negated, a term may follow it.
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[1];
            Assert.False(Field<Button>(maker, "btnNot").Enabled);
            Assert.True(Field<Button>(maker, "btnExpr").Enabled);

            // Changing a logical term switches it over: And becomes Or.
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            Field<Button>(maker, "btnChange").PerformClick();
            Assert.Equal("Or", tree.Nodes[0].Nodes[0].Text);
            Assert.Contains("(price|", Field<TextBox>(maker, "txtPreview").Text);

            WhenModal(delegate(Form adv)
            {
                foreach (Control c in adv.Controls)
                    if (c is CheckBox && c.Text == "Ignore case")
                        ((CheckBox)c).Checked = true;
                Press(adv, "OK");
            });
            Field<Button>(maker, "btnAdvanced").PerformClick();
            Assert.StartsWith("(?i)", Field<TextBox>(maker, "txtPreview").Text);

            WhenModal(delegate(Form box) { Press(box, "Yes"); });
            maker.Close();

            Assert.True(mgr.Accepted);
            Assert.True(mgr.IgnoreCase);
            Assert.Matches(mgr.RegExpData, "PRICE+7 USD");
            Assert.DoesNotMatch(mgr.RegExpData, "USD PRICE");

            VisualRegExpMaker again = new VisualRegExpMaker();
            ((IRegExpMgr)again).XmlData = mgr.XmlData;
            again.Show();
            TreeView tree2 = Field<TreeView>(again, "mainTree");
            Assert.Equal("Near", tree2.Nodes[0].Text);
            Assert.Equal("Or", tree2.Nodes[0].Nodes[0].Text);
            Assert.Equal(tree.Nodes[0].Nodes[1].Text, tree2.Nodes[0].Nodes[1].Text);
            Assert.True(((IRegExpMgr)again).IgnoreCase);
            WhenModal(delegate(Form box) { Press(box, "No"); });
            again.Close();
            Assert.False(((IRegExpMgr)again).Accepted);
        }

        [Fact]
        public void Dialog_TermAddedWithNothingSelected_StandsWhereItsXmlIs()
        {
            TreeXmlizer tx = new TreeXmlizer(null);
            Text(tx, "0", Word("a"));

            VisualRegExpMaker maker = new VisualRegExpMaker();
            ((IRegExpMgr)maker).XmlData = tx.Document.OuterXml;
            maker.Show();
            TreeView tree = Field<TreeView>(maker, "mainTree");
            tree.SelectedNode = null;
            Field<Button>(maker, "btnAnd").PerformClick();

            // The new term is the first element of the root, so it is the first node too.
            XmlElement root = Field<TreeXmlizer>(maker, "treeXmlz").Document.DocumentElement;
            Assert.Equal("And", ((XmlElement)root.FirstChild).GetAttribute("ScreenName"));
            Assert.Equal(2, tree.Nodes.Count);
            Assert.Equal("And", tree.Nodes[0].Text);

            WhenModal(delegate(Form box) { Press(box, "No"); });
            maker.Close();
        }

        [Fact]
        public void Dialog_ChangeWithNothingSelected_ChangesNothing()
        {
            VisualRegExpMaker maker = new VisualRegExpMaker();
            maker.Show();
            TreeView tree = Field<TreeView>(maker, "mainTree");
            tree.SelectedNode = null;

            Field<Button>(maker, "btnChange").PerformClick();

            Assert.Empty(tree.Nodes);
            Assert.Equal(string.Empty, Field<TextBox>(maker, "txtPreview").Text);

            WhenModal(delegate(Form box) { Press(box, "No"); });
            maker.Close();
        }

        [Fact]
        public void Dialog_ReopensATreeSavedEmpty()
        {
            VisualRegExpMaker maker = new VisualRegExpMaker();
            maker.Show();
            WhenModal(delegate(Form box) { Press(box, "Yes"); });
            maker.Close();

            VisualRegExpMaker again = new VisualRegExpMaker();
            ((IRegExpMgr)again).XmlData = ((IRegExpMgr)maker).XmlData;
            WhenModal(delegate(Form box) { Press(box, "No"); });
            again.Show();
            Assert.Empty(Field<TreeView>(again, "mainTree").Nodes);
            Assert.Equal(string.Empty, Field<TextBox>(again, "txtPreview").Text);

            again.Close();
        }
    }
}
