/*
 * Holds one banner entry as plain data: an integer id plus title, description, url and link
 * strings. Each value sits in a private field behind a get/set property that adds no checks, so
 * any value, including null, is kept as given.
 */
using System;

namespace LibCommon.Model.Ad
{
    public class IndexBanner
    {
        private int id;
        private string title;
        private string description;
        private string url;
        private String link;

        public String Link
        {
            get { return link; }
            set { link = value; }
        }

        public string Url {
            get { return url; }
            set { url = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
