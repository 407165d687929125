/*
 * Keeps an in-memory copy of the key/value pairs from the add elements under the first appSettings
 * element of an XML file, loaded at construction and again on Reload. The indexer reads only that
 * copy. Save can change the copy, the file, or both; each file write reloads, edits and rewrites
 * the whole document.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Xml;

namespace ShopLib.Config
{
    public class AppConfig
    {
        protected string _configFile;
        protected System.Collections.Specialized.NameValueCollection _settings = new System.Collections.Specialized.NameValueCollection();
        public AppConfig(string configFile)
        {
            this._configFile = configFile;
            _settings  = LoadConfig(configFile);
        }
        public void Reload()
        {
            // Replaces the whole collection, so values saved with saveToCache only and not to the
            // file are dropped here.
            _settings = LoadConfig(this._configFile);
        }
        // 索引
        public string this[string key]
        {
            get
            {
                // Returns null for a key that is not present.
                return _settings[key];
            }
        }

        public void Save(string appKey, string appValue)
        {
            Save(appKey, appValue, true, true);
        }
        public void Save(string appKey, string appValue, bool saveToCache, bool saveToFile)
        {
            if( saveToCache)
                _settings[appKey] = appValue;

             if(saveToFile)
                SaveConfig(_configFile,appKey ,appValue);
        }

        public static void SaveConfig(string configFile, string appKey, string appValue)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities are not fetched while loading.
            doc.XmlResolver = null;

            doc.Load(configFile);
            // The leading // matches the first appSettings at any depth; if none exists, a new one
            // is appended directly under the root.
            XmlNode settingNode = doc.DocumentElement.SelectSingleNode("//appSettings");
            if (settingNode == null)
                settingNode = doc.DocumentElement.AppendChild(doc.CreateElement("appSettings"));
            // The key goes through ToXPathLiteral so that quotes inside it cannot break the XPath
            // expression.
            XmlElement itemElem = (XmlElement)settingNode.SelectSingleNode("add[@key=" + ToXPathLiteral(appKey) + "]");
            if (itemElem != null)
            {
                itemElem.SetAttribute("value", appValue);
            }
            else
            {
                itemElem = doc.CreateElement("add");
                itemElem.SetAttribute("key", appKey);
                itemElem.SetAttribute("value", appValue);
                settingNode.AppendChild(itemElem);

            }
            doc.Save(configFile);


        }

        private static string ToXPathLiteral(string value)
        {
            // Example: a null key becomes ''. it's becomes "it's". a'b"c has both quote kinds and
            // splits into a and b"c, giving concat('a', "'", 'b"c').
            if (value == null)
                value = "";
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";

            string[] parts = value.Split('\'');
            StringBuilder sb = new StringBuilder("concat(");
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                    sb.Append(", \"'\", ");
                sb.Append("'").Append(parts[i]).Append("'");
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// 从xml中读取
        /// </summary>
        public static NameValueCollection LoadConfig(string configFile)
        {
            NameValueCollection settings = new NameValueCollection();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            doc.Load(configFile);
            XmlNode settingNode = doc.DocumentElement.SelectSingleNode("//appSettings");

            if (settingNode != null)
            {

                foreach (XmlNode childNode in settingNode.ChildNodes)
                {
                    //只读取add项（跳过注释等）
                    if (childNode.Name != "add")
                        continue;
                    // A later add with the same key overwrites the earlier one. An add without a
                    // key or value attribute makes the attribute lookup return null, so this line
                    // throws.
                    settings[childNode.Attributes["key"].InnerText] = childNode.Attributes["value"].InnerText;
                }

            }
            return settings;
        }
    }
}
