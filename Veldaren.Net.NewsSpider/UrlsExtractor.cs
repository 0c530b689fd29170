/*
 * Pulls links and e-mail addresses out of text with regular expressions built once in the
 * constructor. FindURLs finds whole A, frame and meta tags, runs a tag-specific pattern on each to
 * take the address, and trims stray quotes and brackets. When a base URL is given, it resolves
 * each address with InternetCombineUrl and keeps only http results. FindEmails scans the whole
 * text for address-shaped runs. Neither method removes duplicates, and the Match fields are
 * overwritten on every call, so one instance must not serve two calls at once.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace Veldaren.Net.NewsSpider
{
    /// <summary>
    /// Extracting any emails address and
    /// URLs from a source... 
    /// </summary>
    internal sealed class UrlsExtractor
    {
        private Match mE;
        private Match m;
        private Match mMeta;
        private Match mA;
        private Match mF;

        private Regex rE = null;
        private Regex r = null;
        private Regex rmeta = null;
        private Regex rA = null;
        private Regex rF = null;

        /// <summary>
        /// Group 1 captures the tag name. A tag matches only if href=, src= or name="refresh"
        /// appears before its closing '&gt;', so A tags without href are skipped.
        /// </summary>
        private string q = @"<+\W*((A)|(frame)|(meta))" +
            @"[^>]*((href\W*=)|(src\W*=)|(name\W*=" +
            "\\W*\"refresh))\\W*[^<]*>";

        private string qMeta = "(?<=URL\\W*=\\W*)\\S*(?=[\\\">\\s'])";
        private string qA = "(?<=href\\W*=\\W*)\\S*(?=[\\\">\\s'])";
        /// <summary>
        /// Needs a quote or apostrophe right before the value, and the lazy .*? stops just before
        /// the first quote, apostrophe or '&gt;' after it.
        /// </summary>
        private string qF = "(?<=Src\\W*=\\W*[\"']).*?(?=[\">'])";

        public UrlsExtractor()
        {
            string ptEmail = @"((\w)|[-]|[.])+@((\w)|[-])+[.]((\w)|[-])+([.]((\w)|[-])+)*";
            rE = new Regex(ptEmail, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            r = new Regex(q, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            rmeta = new Regex(qMeta, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            rA = new Regex(qA, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            rF = new Regex(qF, RegexOptions.Singleline | RegexOptions.IgnoreCase);

        }


        public ArrayList FindURLs(string source, string BaseURL)
        {
            ArrayList links = new ArrayList();
            m = r.Match(source);

            while (m.Success)
            {
                // Groups[1] is the tag-name alternation. IgnoreCase lets FRAME or A match, so the
                // name is lowered before comparison.
                string tagName = m.Groups[1].Captures[0].Value;
                tagName = tagName.ToLower();

                if (tagName == "frame")
                {
                    mF = rF.Match(m.Groups[0].Captures[0].Value);
                    if (mF.Success)
                    {
                        string link = mF.Groups[0].Captures[0].Value;
                        // Values of three characters or fewer are dropped. Links keep their case,
                        // as paths and queries may tell cases apart.
                        if (link.Length > 3)
                        {
                            if (BaseURL != null)
                            {
                                // The 1024-character buffer size goes in through cBuilder; a zero
                                // return means the combine failed, and the link is dropped.
                                StringBuilder resultUrl = new StringBuilder(1024);
                                uint cBuilder = (uint)resultUrl.Capacity;

                                if (WinINet.InternetCombineUrl(BaseURL, link, resultUrl, ref cBuilder, 0) != 0)
                                {
                                    try
                                    {
                                        // UriBuilder throws on a string it cannot parse, which the
                                        // empty catch turns into a skipped link; the scheme test
                                        // keeps http and https.
                                        UriBuilder builder = new UriBuilder(resultUrl.ToString());
                                        if (builder.Scheme.StartsWith("http"))
                                        {
                                            links.Add(resultUrl.ToString());
                                        }
                                    }
                                    catch { }
                                }
                            }
                            else links.Add(link);
                        }
                    }
                }

                if (tagName == "meta")
                {
                    mMeta = rmeta.Match(m.Groups[0].Captures[0].Value);

                    if (mMeta.Success)
                    {
                        string link = mMeta.Groups[0].Captures[0].Value;
                        if (link.Length > 3)
                        {
                            // A length above three guarantees a last character to inspect; only
                            // one trailing quote or '>' is removed here.
                            string tmpLink = link.Substring(link.Length - 1);
                            if ((tmpLink == "\"") || (tmpLink == ">"))
                                link = link.Substring(0, link.Length - 1);

                            if (BaseURL != null)
                            {

                                StringBuilder resultUrl = new StringBuilder(1024);
                                uint cBuilder = (uint)resultUrl.Capacity;

                                if (WinINet.InternetCombineUrl(BaseURL, link, resultUrl, ref cBuilder, 0) != 0)
                                {
                                    try
                                    {
                                        UriBuilder builder = new UriBuilder(resultUrl.ToString());
                                        if (builder.Scheme.StartsWith("http"))
                                        {
                                            links.Add(resultUrl.ToString());
                                        }
                                    }
                                    catch { }
                                }
                            }
                            else links.Add(link);
                        }
                    }
                }

                if (tagName == "a")
                {
                    mA = rA.Match(m.Groups[0].Captures[0].Value);

                    if (mA.Success)
                    {
                        string link = mA.Groups[0].Captures[0].Value;

                        if (link.Length > 3)
                        {
                            string tmpLink = link.Substring(link.Length - 1);

                            while (string.Compare(tmpLink, "\"", true) == 0 || tmpLink == ">")
                            {
                                link = link.Substring(0, link.Length - 1);
                                tmpLink = link.Substring(link.Length - 1);
                            }

                            // Removes the single opening quote or apostrophe that the href
                            // lookbehind lets the match start on.
                            tmpLink = link.Substring(0, 1);
                            if ((tmpLink == "\"") || (tmpLink == "'")) link = link.Substring(1);

                            if (BaseURL != null)
                            {
                                StringBuilder resultUrl = new StringBuilder(1024);
                                uint cBuilder = (uint)resultUrl.Capacity;

                                if (WinINet.InternetCombineUrl(BaseURL, link, resultUrl, ref cBuilder, 0) != 0)
                                {
                                    try
                                    {
                                        string url = resultUrl.ToString();
                                        // This branch tests the combined string's prefix instead
                                        // of building a UriBuilder.
                                        if (url.StartsWith("http")) links.Add(url);
                                    }
                                    catch { }
                                }
                            }
                            else links.Add(link);
                        }
                    }
                }
                // The next search starts after the current tag, so matched tags never overlap.
                m = m.NextMatch();
            }
            return links;
        }

        public ArrayList FindEmails(string source)
        {
            ArrayList emails = new ArrayList();
            mE = rE.Match(source);
            while (mE.Success)
            {
                // Groups[0] is the whole match, and an address that appears twice is added twice.
                emails.Add(mE.Groups[0].Captures[0].Value);
                mE = mE.NextMatch();
            }
            return emails;
        }
    }
}
