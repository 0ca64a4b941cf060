/*
 * Holds a numeric result and a list of news items, each with a workcode and a name.
 */
using System.Collections.Generic;

namespace ComunicationProtocol
{
    internal class ConceptServer
    {
        public List<NewsItem> news { get; set; }
        public int result { get; set; }
        public class NewsItem
        {
            public string workcode { get; set; }
            public string name { get; set; }
        }
    }

}
