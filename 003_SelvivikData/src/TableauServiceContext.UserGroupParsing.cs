/*
 * Turns an XML response listing users, groups, projects, data sources, workbooks or permissions
 * into one flat list of OBIEEAccounts. ParseTableauUserOrGroup escapes ampersands, then walks the
 * document with an outer XmlReader. Each recognised section element is cut out with ReadOuterXml
 * and re-read by its own reader, which adds one entry per matching child element that has
 * attributes. Permission sections go one level deeper: each grantee block gives one entry whose
 * name comes from a LoadAccountsData lookup and whose description joins that block's capabilities
 * into one string. Element names are matched without regard to case, and every reader shares the
 * same settings object.
 */
using System;
using Selvivik.Entities;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {

        /// <summary>
        /// Builds the list from the XML in data. The model and timeout values are used only for the
        /// LoadAccountsData lookups in permission sections. Get_Type is the type a permission entry
        /// keeps when its block names no user or group grantee. Permissions is put in front of each
        /// permission description. If no known section element appears, the list comes back empty.
        /// </summary>
        public List<OBIEEAccounts> ParseTableauUserOrGroup(BIModel model, int timeout, String data, OBIEEAccountType Get_Type, String Permissions = "")
        {
            // Entries from all sections are collected here in document order.
            List<OBIEEAccounts> Acccollection = new List<OBIEEAccounts>();
            XmlReaderSettings settings = new XmlReaderSettings();
            // With no resolver, no external resource is fetched while parsing; DTDs are still
            // parsed, with entity output capped by the limit set below.
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;  // Optional: helps prevent entity expansion attacks
            OBIEEAccounts temp = new OBIEEAccounts();
            // Every ampersand is turned into a character reference so that bare ampersands in
            // names still parse. For example "R&D" becomes "R&#38;D", which the parser reads back
            // as "R&D". An input "&amp;" becomes "&#38;amp;", which parses to the literal text
            // "&amp;".
            data = data.Replace("&", "&#38;");
            Logger4Net.Write(LogLevel.Debug, "XML while parsing tableau user or group: " + Environment.NewLine);
            Logger4Net.Write(LogLevel.Debug, XmlHelper.ReAlignxml(data));
            // The outer reader only finds section elements; their children are read by separate
            // readers built from each section's extracted text.
            XmlReader xmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(data)), settings);
            while (!xmlReader.EOF)
            {
                // MoveToContent skips whitespace, comments and declarations, so the name checks
                // below test a content node.
                xmlReader.MoveToContent();
                
                // ToUpper makes the match ignore case, so "users" and "Users" both qualify.
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToUpper() == "USERS")
                {
                    temp = new OBIEEAccounts();
                    temp.Account_Type = Get_Type;
                    // ReadOuterXml returns the element with all its descendants and leaves the
                    // reader on the node after its end tag, so the later checks in this same pass
                    // test that next node.
                    String r = xmlReader.ReadOuterXml();
                    Logger4Net.Write(LogLevel.Debug, "XML while parsing tableau user or group -- users: " + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Debug, XmlHelper.ReAlignxml(r));
                    
                    // The extracted fragment is parsed again with the same settings; character
                    // references in it were already resolved by the first parse.
                    XmlReader userxmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(r)), settings);
                    while (!userxmlReader.EOF)
                    {
                        userxmlReader.MoveToContent();
                        // Only elements with attributes become entries, because every field is
                        // read from attributes.
                        if (userxmlReader.NodeType == XmlNodeType.Element && userxmlReader.Name.ToUpper() == "USER" && userxmlReader.HasAttributes)
                        {
                            temp = new OBIEEAccounts();
                            // Convert.ToString on a null object returns an empty string, so a
                            // missing attribute gives "" and Replace does not throw. The Replace
                            // calls turn literal "&#38" or "&amp;" text left after parsing back
                            // into "&". For example, the parsed "&amp;" from the step above
                            // becomes "&".
                            temp.Account_id = Convert.ToString((object)userxmlReader.GetAttribute("id")).Replace("&#38","&").Replace("&amp;","&");

                            temp.Account_Name = Convert.ToString((object)userxmlReader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;","&");
                            // User entries are always typed Users, whatever Get_Type holds.
                            temp.Account_Type = OBIEEAccountType.Users;
                            // If reading siteRole throws, the role is left unset and the user is
                            // still added.
                            try
                            {
                                temp.Account_Role = Convert.ToString((object)userxmlReader.GetAttribute("siteRole")).Replace("&#38", "&").Replace("&amp;","&");
                            }
                            catch { }
                            try
                            {
                                temp.Acc_updated_at = Convert.ToString((object)userxmlReader.GetAttribute("lastLogin")).Replace("&#38", "&").Replace("&amp;", "&");
                            }
                            catch { }
                            Acccollection.Add(temp);
                        }
                        // Read moves one node forward, so each element in the fragment is visited
                        // once before EOF ends the loop.
                        userxmlReader.Read();
                    }
                    
                }

                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToUpper() == "GROUPS")
                {
                    temp = new OBIEEAccounts();
                    temp.Account_Type = Get_Type;
                    String r = xmlReader.ReadOuterXml();
                    Logger4Net.Write(LogLevel.Debug, "XML while parsing tableau user or group -- groups: " + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Debug, XmlHelper.ReAlignxml(r));
                    
                    XmlReader groupxmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(r)), settings);
                    while (!groupxmlReader.EOF)
                    {
                        groupxmlReader.MoveToContent();
                        if (groupxmlReader.NodeType == XmlNodeType.Element && groupxmlReader.Name.ToUpper() == "GROUP" && groupxmlReader.HasAttributes)
                        {
                            temp = new OBIEEAccounts();
                            temp.Account_id = Convert.ToString((object)groupxmlReader.GetAttribute("id")).Replace("&#38", "&").Replace("&amp;", "&");

                            temp.Account_Name = Convert.ToString((object)groupxmlReader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                            // Group entries are always typed CatalogGroups.
                            temp.Account_Type = OBIEEAccountType.CatalogGroups;
                            Acccollection.Add(temp);
                        }
                        groupxmlReader.Read();
                    }
                }

                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToUpper() == "PROJECTS")
                {



                    temp = new OBIEEAccounts();
                    temp.Account_Type = Get_Type;
                    String r = xmlReader.ReadOuterXml();
                    Logger4Net.Write(LogLevel.Debug, "XML while parsing tableau user or group -- projects: " + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Debug, XmlHelper.ReAlignxml(r));
                    
                    XmlReader projectxmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(r)), settings);
                    while (!projectxmlReader.EOF)
                    {
                        projectxmlReader.MoveToContent();
                        if (projectxmlReader.NodeType == XmlNodeType.Element && projectxmlReader.Name.ToUpper() == "PROJECT" && projectxmlReader.HasAttributes)
                        {
                            temp = new OBIEEAccounts();
                            // Projects also fill Account_Desc from the description attribute,
                            // which users and groups do not have.
                            temp.Account_id = Convert.ToString((object)projectxmlReader.GetAttribute("id")).Replace("&#38", "&").Replace("&amp;", "&");

                            temp.Account_Name = Convert.ToString((object)projectxmlReader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                            temp.Account_Desc = Convert.ToString((object)projectxmlReader.GetAttribute("description")).Replace("&#38", "&").Replace("&amp;", "&");
                            temp.Account_Type = OBIEEAccountType.Projects;
                            Acccollection.Add(temp);
                        }
                        projectxmlReader.Read();
                    }
                }

                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToUpper() == "DATASOURCES")
                {
                    
                    temp = new OBIEEAccounts();
                    temp.Account_Type = Get_Type;
                    String r = xmlReader.ReadOuterXml();
                    Logger4Net.Write(LogLevel.Debug, "XML while parsing tableau user or group -- datasources: " + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Debug, XmlHelper.ReAlignxml(r));
                    
                    XmlReader dsxmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(r)), settings);
                    while (!dsxmlReader.EOF)
                    {
                        dsxmlReader.MoveToContent();
                        if (dsxmlReader.NodeType == XmlNodeType.Element && dsxmlReader.Name.ToUpper() == "DATASOURCE" && dsxmlReader.HasAttributes)
                        {
                            temp = new OBIEEAccounts();
                            temp.Account_id = Convert.ToString((object)dsxmlReader.GetAttribute("id")).Replace("&#38", "&").Replace("&amp;", "&"); 
                            temp.Account_Name = Convert.ToString((object)dsxmlReader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                            // contentUrl goes into Account_Cuid, and the created and updated times
                            // are kept as the raw attribute strings with no date parsing.
                            temp.Account_Cuid = Convert.ToString((object)dsxmlReader.GetAttribute("contentUrl")).Replace("&#38", "&").Replace("&amp;", "&");
                            temp.Acc_created_At = Convert.ToString((object)dsxmlReader.GetAttribute("createdAt")).Replace("&#38", "&").Replace("&amp;", "&");
                            temp.Acc_updated_at = Convert.ToString((object)dsxmlReader.GetAttribute("updatedAt")).Replace("&#38", "&").Replace("&amp;", "&");

                            temp.Account_Type = OBIEEAccountType.DataSources;

                            Acccollection.Add(temp);
                        }
                        dsxmlReader.Read();
                    }
                }

                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToUpper() == "WORKBOOKS")
                {
                    temp = new OBIEEAccounts();
                    temp.Account_Type = Get_Type;
                    String r = xmlReader.ReadOuterXml();
                    Logger4Net.Write(LogLevel.Debug, "XML while parsing tableau user or group -- workbooks: " + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Debug, XmlHelper.ReAlignxml(r));
                    
                    XmlReader workbookxmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(r)), settings);
                    while (!workbookxmlReader.EOF)
                    {
                        workbookxmlReader.MoveToContent();
                        if (workbookxmlReader.NodeType == XmlNodeType.Element && workbookxmlReader.Name.ToUpper() == "WORKBOOK" && workbookxmlReader.HasAttributes)
                        {
                            temp = new OBIEEAccounts();
                            temp.Account_id = Convert.ToString((object)workbookxmlReader.GetAttribute("id")).Replace("&#38", "&").Replace("&amp;", "&"); 
                            temp.Account_Name = Convert.ToString((object)workbookxmlReader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                            temp.Account_Cuid = Convert.ToString((object)workbookxmlReader.GetAttribute("contentUrl")).Replace("&#38", "&").Replace("&amp;", "&");
                            temp.Acc_created_At = Convert.ToString((object)workbookxmlReader.GetAttribute("createdAt")).Replace("&#38", "&").Replace("&amp;", "&");
                            temp.Acc_updated_at = Convert.ToString((object)workbookxmlReader.GetAttribute("updatedAt")).Replace("&#38", "&").Replace("&amp;", "&");
                            // Workbooks are stored with the Reports type.
                            temp.Account_Type = OBIEEAccountType.Reports;
                            Acccollection.Add(temp);
                        }
                        workbookxmlReader.Read();
                    }
                }

                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToUpper() == "PERMISSIONS")
                {
                    temp = new OBIEEAccounts();
                    temp.Account_Type = Get_Type;
                    String r = xmlReader.ReadOuterXml();
                    Logger4Net.Write(LogLevel.Debug, "XML while parsing tableau user or group -- permissions: " + Environment.NewLine);
                    Logger4Net.Write(LogLevel.Debug, XmlHelper.ReAlignxml(r));
                    
                    XmlReader permxmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(r)), settings);
                    while (!permxmlReader.EOF)
                    {
                        permxmlReader.MoveToContent();
                        // Each granteeCapabilities block produces one entry, added after its inner
                        // loop, even when it holds no grantee or no capabilities.
                        if (permxmlReader.NodeType == XmlNodeType.Element && permxmlReader.Name.ToUpper() == "GRANTEECAPABILITIES")
                        {
                            String permInner = permxmlReader.ReadOuterXml();
                            temp = new OBIEEAccounts();
                            // Starts with the caller's type; a group or user grantee found below
                            // replaces it.
                            temp.Account_Type = Get_Type;
                            XmlReader permInnerXmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(permInner)), settings);
                            while (!permInnerXmlReader.EOF)
                            {
                                permInnerXmlReader.MoveToContent();

                                if (permInnerXmlReader.NodeType == XmlNodeType.Element && permInnerXmlReader.Name.ToUpper() == "GROUP")
                                {
                                    OBIEEAccounts objGrp = new OBIEEAccounts();
                                    if (permInnerXmlReader.HasAttributes)
                                    {
                                        objGrp.Account_id = Convert.ToString((object)permInnerXmlReader.GetAttribute("id")).Replace("&#38", "&").Replace("&amp;", "&");
                                    }
                                    // The whole group list is loaded with the "*" argument each
                                    // time a group grantee element is met, and the id is then
                                    // looked up in it.
                                    OBIEEAccountsCollection Group_Coll = LoadAccountsData(model, timeout, OBIEEAccountType.CatalogGroups, "*");
                                    // The lambda reads objGrp before this assignment replaces it,
                                    // because FirstOrDefault runs the filter first, so it compares
                                    // against the id just read. With no match objGrp becomes null,
                                    // the name stays unset, but the type is still set to
                                    // CatalogGroups.
                                    objGrp = Group_Coll.Where(acc => acc.Account_id == objGrp.Account_id).FirstOrDefault();
                                    if(objGrp!=null)
                                    {
                                        temp.Account_Name = objGrp.Account_Name;
                                    }
                                    temp.Account_Type = OBIEEAccountType.CatalogGroups;
                                }

                                if (permInnerXmlReader.NodeType == XmlNodeType.Element && permInnerXmlReader.Name.ToUpper() == "USER")
                                {
                                    OBIEEAccounts objuser = new OBIEEAccounts();
                                    if (permInnerXmlReader.HasAttributes)
                                    {
                                        objuser.Account_id = Convert.ToString((object)permInnerXmlReader.GetAttribute("id")).Replace("&#38", "&").Replace("&amp;", "&");                                        
                                    }
                                    OBIEEAccountsCollection User_Coll = LoadAccountsData(model, timeout, OBIEEAccountType.Users, "*");
                                    // Same lookup as for groups, against the user list; an unknown
                                    // id leaves the name unset while the type becomes Users.
                                    objuser = User_Coll.Where(acc => acc.Account_id == objuser.Account_id).FirstOrDefault();
                                    if (objuser != null)
                                    {
                                        temp.Account_Name = objuser.Account_Name;
                                    }
                                    temp.Account_Type = OBIEEAccountType.Users;
                                }
                                // Perms is reset to the caller's prefix on every node of this
                                // loop, so a description holds only the capabilities of the
                                // current block.
                                String Perms = Permissions;
                                if(permInnerXmlReader.NodeType ==XmlNodeType.Element && permInnerXmlReader.Name.ToUpper()=="CAPABILITIES")
                                {
                                    // Reading the capabilities element as a whole moves this
                                    // reader past it, so its capability children are only seen by
                                    // the nested reader.
                                    String permInnerInner = permInnerXmlReader.ReadOuterXml();
                                    
                                    XmlReader permInnerInnerXmlReader = XmlReader.Create(new StringReader(XmlHelper.ReAlignxml(permInnerInner)), settings);
                                    while (!permInnerInnerXmlReader.EOF)
                                    {
                                        permInnerInnerXmlReader.MoveToContent();
                                        if (permInnerInnerXmlReader.NodeType == XmlNodeType.Element && permInnerInnerXmlReader.Name.ToUpper() == "CAPABILITY" && permInnerInnerXmlReader.HasAttributes)
                                        {

                                            // Each capability adds "name -----  mode , ". Only the
                                            // name goes through Convert.ToString; the mode value
                                            // is used as GetAttribute returns it.
                                            Perms = Perms + Convert.ToString((object)permInnerInnerXmlReader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&") +
                                                " -----  " + permInnerInnerXmlReader.GetAttribute("mode").Replace("&#38", "&").Replace("&amp;", "&") + " , ";
                                        }
                                        permInnerInnerXmlReader.Read();
                                    }
                                    // Removes the last comma left by the loop. For example, with
                                    // an empty prefix and capabilities Read/Allow and Write/Deny,
                                    // Perms is "Read -----  Allow , Write -----  Deny , ";
                                    // trimming gives "... Deny ,", and dropping the last character
                                    // gives "Read -----  Allow , Write -----  Deny " with one
                                    // trailing space.
                                    if(Perms.Trim().EndsWith(","))
                                    {
                                        Perms = Perms.Trim().Substring(0, Perms.Trim().Length - 1);
                                    }
                                    // The description is set only when a capabilities element is
                                    // found in the block.
                                    temp.Account_Desc = Perms;
                                }
                                permInnerXmlReader.Read();
                            }
                            // If a block lists more than one grantee, the name and type from the
                            // last one read are the ones stored.
                            Acccollection.Add(temp);
                        }
                        permxmlReader.Read();
                    }
                }
                
                // Moves the outer reader on one node; after a ReadOuterXml this also steps past
                // the node that call had left it on.
                xmlReader.Read();
            }
            // Entries of different kinds can be mixed in the result when the XML holds more than
            // one section.
            return Acccollection;
        }

        
    }
}
