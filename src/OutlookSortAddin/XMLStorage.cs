using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;

using Microsoft.Win32;
using Microsoft.Office.Interop.Outlook;

using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace OutlookSortAddin
{
    public class XMLStorage
    {
        public static string path;
        /// <summary>
        /// Full path of saf.xml, set by LoadStorage; every save writes here.
        /// </summary>
        public static string file;
        public static XmlDocument storage = new XmlDocument();

        public static XmlNode predictedFolder = null;

        public static void CreateXML()
        {
            storage.CreateElement("root");
        }
        public static string strngClean(string str)
        {
            MessageBox.Show(str);
            if(!String.IsNullOrEmpty(str))
                MessageBox.Show(str.Replace("\"","\"\""));
                return str;
        }
        /// <summary>
        /// Shifts each character by 22 plus its index: operation 0 adds, operation 1 subtracts, and
        /// any other value leaves the text unchanged. For example, "AB" with operation 0 gives
        /// 65+22+0=87 'W' and 66+22+1=89 'Y', so "WY", and operation 1 turns "WY" back into "AB".
        /// Null or empty input returns null.
        /// </summary>
        public static string Obfuscate(string txt,int operation)
        {
            if (txt == null || txt.Equals(""))
                return null;

            char[] array = txt.ToCharArray();
            
            for (int i = 0; i < array.Length; ++i)
            {
             
                int val = array[i];
                if (operation == 0)
                    val = array[i] + 22 + i;
                else if (operation == 1)
                    val = array[i] - 22 - i;
                // In the default unchecked context the cast keeps the low 16 bits, so a shift past
                // U+FFFF or below zero wraps around instead of throwing.
                array[i] = (char)val;

            }
            return new string(array);
        }

        // Create a blank file
        private static Boolean CreateRepository(string path)
        {
            // Creates the folder if needed, then writes a template with the four empty sections
            // value1 to value4 that the lookups rely on. File.Create overwrites any existing file,
            // and path must end with a separator because the name is appended directly.
            DirectoryInfo di = null;

            if (!Directory.Exists(path))
            {
                di = Directory.CreateDirectory(path);
                if (di == null)
                    return false;
            }

            FileStream fs = File.Create(path + "saf.xml");
            if (fs == null)
                return false;

            // Add some information to the file.
             byte[] info = new System.Text.UTF8Encoding(true).GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n <root>\r\n" +
                 "  <value1>\r\n  </value1>\r\n  <value2>\r\n  </value2>\r\n  <value3>\r\n  </value3>\r\n  <value4>\r\n  </value4>\r\n </root>");
            fs.Write(info, 0, info.Length);

            fs.Close();
            return true;
        }
        public static Boolean LoadStorage()
        {
                string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string path = appdata + "\\Selbeno\\";
                file = path + "saf.xml";

                // With no resolver, Load does not fetch external resources referenced by the file.
                storage.XmlResolver = null;

                // Load errors such as malformed XML are not caught here and reach the caller.
                if (File.Exists(file))    // check content of file
                {
                   storage.Load(file);
                }
                else
                {
                    if(CreateRepository(path))
                    storage.Load(file);
                    else
                    return false;
                }
  
            return true;
        }
        public static Boolean FlushStorage()
        {
            // Save document
            storage.Save(file);
            return true;
        }
        /// <summary>
        /// Records one filing into selectedEmailFolder: raises the folder's count in value1, points
        /// the subject's value2 entry and the sender or first recipient's value3 entry at the
        /// folder, then saves. Failures in the recipient part are ignored so the other updates
        /// still save. Any other failure is reported through Connect.error and returns false.
        /// </summary>
        public static Boolean StoreHistory(MailItem item,MAPIFolder selectedEmailFolder,string emailSubject)
        {
            // replace every quote character with "&qout"
            if (!String.IsNullOrEmpty(emailSubject))
                        emailSubject = emailSubject.Replace("\"", "&qout");
            int count = 0; // will contain the folder's count
            try
            {
                XmlAttribute att1 = storage.CreateAttribute("value1");
                XmlAttribute att3 = storage.CreateAttribute("value3");

                XmlNode folderNode;

                XmlElement newfolder = storage.CreateElement("value");

                XmlAttribute att2 = storage.CreateAttribute("value2");



                // Folder entries are keyed on the shifted entry ID in attribute value2.
                folderNode = findNodeByAttr("folder", Obfuscate(selectedEmailFolder.EntryID, 0));

                if (newfolder != null)
                    newfolder.RemoveAll();

                if (folderNode != null) // folder found
                {
                    // Attributes[2] is value3, the use count, since entries are built in the order
                    // value1, value2, value3; a stored "4" becomes "5".
                    count = Convert.ToInt32(folderNode.Attributes[2].Value);
                    att3.Value = Convert.ToString(count = count + 1);

                    newfolder.Attributes.Append(folderNode.Attributes[0]);
                    newfolder.Attributes.Append(folderNode.Attributes[0]);
                    newfolder.Attributes.Append(att3);

                    // FirstChild is the value1 section: Load drops whitespace between elements by
                    // default, so the sections are the root's children in file order.
                    storage.DocumentElement.FirstChild.ReplaceChild(newfolder, folderNode);
                }
                else // add folder node and value element to it
                {

                    att1.Value = Obfuscate(selectedEmailFolder.FolderPath, 0);
                    att3.Value = "1";
                    att2.Value = Obfuscate(selectedEmailFolder.EntryID, 0);

                    newfolder.Attributes.Append(att1);
                    newfolder.Attributes.Append(att2);
                    newfolder.Attributes.Append(att3);

                    storage.DocumentElement.FirstChild.AppendChild(newfolder);

                }
                // Check to see if email subject already exists
                XmlElement newSubject = storage.CreateElement("value");

                // Subject entries hold the shifted subject, path and ID as value1, value2 and
                // value3, so Attributes[2] below is the stored ID.
                XmlAttribute att4 = storage.CreateAttribute("value1");
                XmlAttribute att5 = storage.CreateAttribute("value2");
                XmlAttribute att6 = storage.CreateAttribute("value3");

                if (newSubject != null)
                    newSubject.RemoveAll();

                att4.Value = Obfuscate(emailSubject, 0);
                att5.Value = Obfuscate(selectedEmailFolder.FolderPath, 0); ;
                att6.Value = Obfuscate(selectedEmailFolder.EntryID, 0);

                newSubject.Attributes.Append(att4);
                newSubject.Attributes.Append(att5);
                newSubject.Attributes.Append(att6);

                XmlNode subjectNode;


                // An existing subject is replaced only when it points to another folder, so each
                // subject maps to the folder it was last filed in.
                if ((subjectNode = findNodeByAttr("By_subject", Obfuscate(emailSubject, 0))) != null)
                {
                    if (String.Compare(subjectNode.Attributes[2].Value, Obfuscate(selectedEmailFolder.EntryID, 0)) != 0)
                        storage.DocumentElement.FirstChild.NextSibling.ReplaceChild(newSubject, subjectNode);
                }
                else
                {
                  
                storage.DocumentElement.FirstChild.NextSibling.AppendChild(newSubject);
                }


                XmlNode recipientName;
                XmlElement newrecipient = storage.CreateElement("value");

                XmlAttribute att7 = storage.CreateAttribute("value1");
                XmlAttribute att8 = storage.CreateAttribute("value3");
                XmlAttribute att9 = storage.CreateAttribute("value2");


                if (newrecipient != null)
                    newrecipient.RemoveAll();


                try // to check if your account or other account
                {
                    // Uses the sender's name when ReceivedByName is set, otherwise the first name
                    // in the semicolon-separated To line.
                    if (item.ReceivedByName != null)
                        att7.Value = Obfuscate(item.SenderName, 0);
                    else if (!String.IsNullOrEmpty(item.To))
                    {
                        string[] names = item.To.Split(';');
                        if(names != null)
                        att7.Value = Obfuscate(names[0],0);
                    }
                    
                    att8.Value = Obfuscate(selectedEmailFolder.FolderPath.ToString(), 0);
                    att9.Value = Obfuscate(selectedEmailFolder.EntryID.ToString(), 0);

                    // Appended as value1, value2, value3, so Attributes[1] below is the entry ID.
                    newrecipient.Attributes.Append(att7);
                    newrecipient.Attributes.Append(att9);
                    newrecipient.Attributes.Append(att8);

                    if ((recipientName = findNodeByAttr("By_recipient", att7.Value)) != null)
                    {
                        if (String.Compare(recipientName.Attributes[1].Value, Obfuscate(selectedEmailFolder.EntryID, 0)) != 0)
                            storage.DocumentElement.FirstChild.NextSibling.NextSibling.ReplaceChild(newrecipient, recipientName);
                    }
                    else
                    {
                        

                        storage.DocumentElement.FirstChild.NextSibling.NextSibling.AppendChild(newrecipient);
                    }

                }
                catch
                {
                }


                storage.Save(file);

            }
            catch (System.Exception ex)
            {
                Connect.error = new AppError("Cannot store history", ex);
                Connect.error.HandleError();
                return false;
            }
            return true;
        }

        // Quote a value as an XPath string literal
        private static string XPathLiteral(string value)
        {
            // Builds an XPath string literal: the value is wrapped in double quotes if it has
            // none, otherwise in single quotes if it has none, otherwise split with concat. For
            // a"b'c the result is concat("a",'"',"b'c").
            if (value == null)
                return "\"\"";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            if (!value.Contains("'"))
                return "'" + value + "'";
            return "concat(\"" + value.Replace("\"", "\",'\"',\"") + "\")";
        }

        /// <summary>
        /// Returns the first entry whose key equals attribute: in value1 by value2, and in value2
        /// and value3 by value1. An unknown type gives null, and a query error is reported and also
        /// gives null.
        /// </summary>
        public static XmlNode findNodeByAttr(string type, string attribute)
        {
            XmlNode node = null;
            try
            {
                if (type.Equals("folder"))
                {
                    node = storage.SelectSingleNode("/root/value1/value[@value2=" + XPathLiteral(attribute) + "]");
                    return node;
                }
                else if (type.Equals("By_subject"))
                {
                node = storage.SelectSingleNode("/root/value2/value[@value1=" + XPathLiteral(attribute) + "]");
                return node;
                }
                else if (type.Equals("By_recipient"))
                {
                    node = storage.SelectSingleNode("/root/value3/value[@value1=" + XPathLiteral(attribute) + "]");
                    return node;
                }
                else if (type.Equals("By_account")) // select account
                {
                    node = storage.SelectSingleNode("/Email_fields/By_account[@name=" + XPathLiteral(attribute) + "]");
                    return node;
                }
                else if (type.Equals("count"))
                {
                    node = storage.SelectSingleNode("Email_fields/Folders/folder[@count=" + XPathLiteral(attribute) + "]");
                    return node;
                }
            }
            catch (System.Exception ex)
            { 
                Connect.error = new AppError("Cannot access the storage", ex);
                Connect.error.HandleError();
                return null;
            }
            return node;
        }
     
        /// <summary>
        /// Copies into Connect.favoriteFolder the value1 entry with the highest count. The
        /// comparison is strict, so the first of tied counts wins and a count of 0 is never picked:
        /// counts 3, 5, 5 pick the first 5.
        /// </summary>
        public static void setFavoriteFolder()
        {
            int count = 0;
            Connect.favoriteFolder = null;
            foreach (XmlNode node in storage.DocumentElement.FirstChild.ChildNodes)
            {
                if ((node.Attributes.Count > 2) && (Convert.ToInt32(node.Attributes[2].Value) > count))
                {
                    count = Convert.ToInt32(node.Attributes[2].Value);
                    Connect.favoriteFolder = node.Clone();
                }

            }
            // Decodes value2, the entry ID, on the clone, leaving the stored document shifted.
            if (Connect.favoriteFolder != null)
                Connect.favoriteFolder.Attributes[1].Value = Obfuscate(Connect.favoriteFolder.Attributes[1].Value.ToString(), 1);
        }

        /// <summary>
        /// Walks subFolder's tree and adds an entry (empty path, shifted ID, count 0) for each mail
        /// or post folder not yet recorded. The starting folder, marked by isFirst, is walked but
        /// not recorded.
        /// </summary>
        public static void StoreFolders(Outlook.MAPIFolder subFolder, bool isFirst)
        {
            // Matching folders are skipped together with all their subfolders, because the method
            // returns before the loop below.
            if (subFolder.Name.Contains("Server Failures"))
                return;

            if (subFolder.Name.Contains("Sync Issues"))
                return;
            if (subFolder.DefaultItemType != Outlook.OlItemType.olMailItem && subFolder.DefaultItemType != Outlook.OlItemType.olPostItem)
                return;

            if (!isFirst)
            {
                string path = Obfuscate(subFolder.FolderPath,0);
                string id = Obfuscate(subFolder.EntryID,0);


                if (findNodeByAttr("folder", id) == null)
                {
                    XmlNode node = findNodeByAttr("folder", path);
                    XmlElement newfolder = storage.CreateElement("value");
                    XmlAttribute att1 = storage.CreateAttribute("value1");
                    XmlAttribute att3 = storage.CreateAttribute("value3");
                    XmlAttribute att5 = storage.CreateAttribute("value2");

                    att5.Value = id;
                    att3.Value = "0";
                    att1.Value = "";

                    if (node == null)
                    {
                        newfolder.Attributes.Append(att1);
                        newfolder.Attributes.Append(att5);
                        newfolder.Attributes.Append(att3);

                        storage.DocumentElement.FirstChild.AppendChild(newfolder);
                    }
                }
            }

            foreach (MAPIFolder folder in subFolder.Folders)
            {
                StoreFolders(folder, false);
            }
        }
        /// <summary>
        ///TO REMOVE ADDIN HISTORY FROM STORAGE MANUALLY 
        /// </summary>
        /// <returns></returns>
        public static Boolean ClearHistory()
        {
            // RemoveAll empties each section but keeps the section elements, so positional lookups
            // through FirstChild still work afterwards.
            XmlNodeList nodes = storage.DocumentElement.ChildNodes;

            foreach (XmlNode node in nodes)
            {
                node.RemoveAll();
            }
            storage.Save(file);
            return true;
        }


    }
}
