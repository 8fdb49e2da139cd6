using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

namespace PolicyPopup
{
    /// <summary>
    /// Loads the policy document, an HTML page, and turns it into a header and a plain text for
    /// UI Text. Links are colored in the text and handed to the hypertext container.
    /// </summary>
    public class DocLoader : MonoBehaviour
    {
        /// <summary>
        /// Null while loading, true when loaded, false when the load failed.
        /// </summary>
        public bool? Result { get; private set; }
        public string LoadedHeader { get; private set; }
        public string LoadedText { get; private set; }

        private Coroutine loading;
        private UnityWebRequest request;

        private const RegexOptions OPTIONS = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        // Marks a link's place in the text until the tags are stripped.
        private const char LINK_MARK = '\u0001';

        /// <summary>
        /// Starts loading the document at url; a load still running is dropped.
        /// </summary>
        public void Init(string url, Color hypertextColor, HypertextContainer hrefContainer)
        {
            if (loading != null)
            {
                StopCoroutine(loading);
                request.Dispose();
            }
            Result = null;
            LoadedHeader = null;
            LoadedText = null;
            hrefContainer.Clear();
            loading = StartCoroutine(Load(url, hypertextColor, hrefContainer));
        }

        private IEnumerator Load(string url, Color hypertextColor, HypertextContainer hrefContainer)
        {
            request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Policy document not loaded: " + request.error);
                request.Dispose();
                Result = false;
                yield break;
            }
            string html = request.downloadHandler.text;
            request.Dispose();

            LoadedHeader = ReadHeader(html);
            LoadedText = ReadText(html, hypertextColor, hrefContainer);
            Result = !string.IsNullOrEmpty(LoadedHeader) && !string.IsNullOrEmpty(LoadedText);
        }

        /// <summary>
        /// The first h1, else the title.
        /// </summary>
        private static string ReadHeader(string html)
        {
            Match match = Regex.Match(html, @"<h1\b[^>]*>(.*?)</h1>", OPTIONS);
            if (!match.Success)
            {
                match = Regex.Match(html, @"<title\b[^>]*>(.*?)</title>", OPTIONS);
            }
            return match.Success ? PlainText(match.Groups[1].Value) : null;
        }

        private static string ReadText(string html, Color hypertextColor, HypertextContainer hrefContainer)
        {
            Match body = Regex.Match(html, @"<body\b[^>]*>(.*?)(</body>|$)", OPTIONS);
            string text = body.Success ? body.Groups[1].Value : html;

            text = Regex.Replace(text, @"<!--.*?-->|<(head|script|style)\b.*?</\1>", "", OPTIONS);
            // The first h1 is shown as the header, so it is left out of the text.
            text = new Regex(@"<h1\b[^>]*>.*?</h1>", OPTIONS).Replace(text, "", 1);
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\b[^>]*>", "\n", OPTIONS);
            text = Regex.Replace(text, @"</?(p|div|h[1-6]|li|ul|ol|tr)\b[^>]*>", "\n", OPTIONS);

            List<string> labels = new List<string>();
            text = Regex.Replace(text, @"<a\b[^>]*?href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>", match =>
            {
                string label = PlainText(match.Groups[2].Value);
                hrefContainer.Add(label, WebUtility.HtmlDecode(match.Groups[1].Value));
                labels.Add(label);
                return LINK_MARK.ToString();
            }, OPTIONS);

            text = WebUtility.HtmlDecode(Regex.Replace(text, @"<[^>]*>", ""));
            text = Regex.Replace(text, @"[ \t\u00a0]*\n[ \t\u00a0]*", "\n");
            text = Regex.Replace(text, @"\n{3,}", "\n\n").Trim();

            string color = ToHex(hypertextColor);
            int next = 0;
            text = Regex.Replace(text, LINK_MARK.ToString(), match => "<color=" + color + ">" + labels[next++] + "</color>");
            return text;
        }

        private static string PlainText(string html)
        {
            string text = WebUtility.HtmlDecode(Regex.Replace(html, @"<[^>]*>", ""));
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        private static string ToHex(Color color)
        {
            return "#" + ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
        }

        private static int ToByte(float value)
        {
            return (int)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
        }
    }
}
