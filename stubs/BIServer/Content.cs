// Stand-in BI server (not a real BI server): the content it answers from, read from a folder:
//   users.txt   one user a line: name<TAB>password[<TAB>groups, comma-separated] ('#' starts a comment)
//   catalog/    folders and reports; a report is <name>.csv (first line the column names), with an
//               optional <name>.sql (its SQL) and <name>.prompts (one prompt a line:
//               name<TAB>column<TAB>values separated by '|', the first the default).
// Each tool reads the catalog tree in its own terms (a folder is a project, a workspace, a workbook …).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BIServer
{
    public sealed class User
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public string[] Groups { get; set; }
        /// <summary>A member of a group of administrators.</summary>
        public bool IsAdministrator => Groups.Any(Content.IsAdministrators);
    }

    public sealed class Prompt
    {
        public string Name { get; set; }
        /// <summary>The report column an answer filters on; empty when the prompt filters nothing.</summary>
        public string Column { get; set; }
        public string[] Values { get; set; }
    }

    public sealed class Content
    {
        public string Folder { get; private set; }
        public List<User> Users { get; private set; }
        public CatalogItem Catalog { get; private set; }

        public static Content Load(string folder)
        {
            folder = System.IO.Path.GetFullPath(folder);
            var users = File.ReadAllLines(System.IO.Path.Combine(folder, "users.txt"))
                .Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#"))
                .Select(l => l.Split('\t'))
                .Select(f => new User
                {
                    Name = f[0].Trim(),
                    Password = f.Length > 1 ? f[1] : "",
                    Groups = f.Length > 2 ? f[2].Split(',').Select(g => g.Trim()).Where(g => g.Length > 0).ToArray() : new string[0]
                }).ToList();
            var catalog = new CatalogItem(null, "", System.IO.Path.Combine(folder, "catalog"), true);
            return new Content { Folder = folder, Users = users, Catalog = catalog };
        }

        /// <summary>The content's owner: the first user of the users file, or null when it has none.</summary>
        public User Owner => Users.FirstOrDefault();

        public User FindUser(string name) =>
            Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The user's own folder: the top folder of the catalog named as the user, or null.</summary>
        public CatalogItem OwnFolder(User user) =>
            Catalog.Children.FirstOrDefault(c => c.IsFolder && string.Equals(c.Name, user.Name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The user when the name and password match one of the users file, else null.</summary>
        public User Authenticate(string name, string password)
        {
            var user = FindUser(name);
            return user != null && user.Password == (password ?? "") ? user : null;
        }

        /// <summary>A group of administrators: its name holds "Administrator".</summary>
        public static bool IsAdministrators(string group) => group.IndexOf("Administrator", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>The groups named in the users file, in order of first mention.</summary>
        public IEnumerable<string> Groups => Users.SelectMany(u => u.Groups).Distinct(StringComparer.OrdinalIgnoreCase);

        /// <summary>A catalog item by its path ("/Sales/Revenue", case and a trailing '/' or ".csv" aside), or null.</summary>
        public CatalogItem Find(string path)
        {
            var item = Catalog;
            foreach (var part in (path ?? "").Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = part.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) ? part.Substring(0, part.Length - 4) : part;
                item = item?.Children.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            }
            return item;
        }

        /// <summary>A catalog item by any form of its id (hex, GUID or number), or null.</summary>
        public CatalogItem FindById(string id) => id == null ? null : Catalog.Descendants().FirstOrDefault(c => c.Matches(id));

        /// <summary>32 hex digits made from the text (its MD5), for ids that keep between starts.</summary>
        public static string Hash(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>32 hex digits made from an account's kind ("user" or "group") and name, so the account keeps its id between starts.</summary>
        public static string AccountId(string kind, string name) => Hash(kind + ":" + name.ToLowerInvariant());

        /// <summary>A positive number made from a hash, for tools whose ids are numbers.</summary>
        public static int Number(string hash) => (int)(Convert.ToUInt32(hash.Substring(0, 8), 16) % 900000000) + 1000;
    }

    public sealed class CatalogItem
    {
        private readonly string file;

        internal CatalogItem(CatalogItem parent, string name, string file, bool isFolder)
        {
            Parent = parent;
            Name = name;
            this.file = file;
            IsFolder = isFolder;
            Path = parent == null ? "/" : (parent.Path == "/" ? "" : parent.Path) + "/" + name;
            Id = Content.Hash(Path.ToLowerInvariant());
        }

        public CatalogItem Parent { get; }
        public string Name { get; }
        /// <summary>"/" for the root, else "/Folder/…/Name".</summary>
        public string Path { get; }
        public bool IsFolder { get; }
        public bool IsReport => !IsFolder;
        /// <summary>32 hex digits made from the path: the same item keeps its id between starts.</summary>
        public string Id { get; }
        public string Guid => new Guid(Id).ToString();
        /// <summary>A positive number made from the id, for tools whose ids are numbers.</summary>
        public int NumericId => Content.Number(Id);
        public DateTime Modified => IsFolder ? Directory.GetLastWriteTimeUtc(file) : File.GetLastWriteTimeUtc(file);

        public bool Matches(string id) =>
            string.Equals(id, Id, StringComparison.OrdinalIgnoreCase) || string.Equals(id, Guid, StringComparison.OrdinalIgnoreCase)
            || id == NumericId.ToString();

        /// <summary>Folders first, then reports, each by name.</summary>
        public IEnumerable<CatalogItem> Children => !IsFolder || !Directory.Exists(file) ? Enumerable.Empty<CatalogItem>() :
            Directory.GetDirectories(file).OrderBy(d => d, StringComparer.OrdinalIgnoreCase)
                .Select(d => new CatalogItem(this, System.IO.Path.GetFileName(d), d, true))
                .Concat(Directory.GetFiles(file, "*.csv").OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .Select(f => new CatalogItem(this, System.IO.Path.GetFileNameWithoutExtension(f), f, false)));

        public IEnumerable<CatalogItem> Descendants()
        {
            foreach (var child in Children)
            {
                yield return child;
                foreach (var below in child.Descendants()) yield return below;
            }
        }

        /// <summary>The report's data, read from its CSV file.</summary>
        public Table Data => IsFolder ? null : Table.ReadCsv(File.ReadAllText(file));

        /// <summary>The report's SQL file, or null when it has none.</summary>
        public string Sql => Side(".sql") is string sql && File.Exists(sql) ? File.ReadAllText(sql).Trim() : null;

        public List<Prompt> Prompts => Side(".prompts") is string prompts && File.Exists(prompts)
            ? File.ReadAllLines(prompts).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t'))
                .Select(f => new Prompt { Name = f[0], Column = f.Length > 1 ? f[1] : "", Values = f.Length > 2 ? f[2].Split('|') : new string[0] }).ToList()
            : new List<Prompt>();

        private string Side(string extension) => IsFolder ? null : System.IO.Path.ChangeExtension(file, extension);
    }

    /// <summary>A report's rows: the column names and the values of each row, as text.</summary>
    public sealed class Table
    {
        public string[] Columns { get; set; }
        public List<string[]> Rows { get; set; } = new List<string[]>();

        public int ColumnIndex(string name) =>
            Array.FindIndex(Columns, c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The rows whose prompt columns hold the answers given (prompt name → value); unanswered prompts filter nothing.</summary>
        public Table Filter(IEnumerable<Prompt> prompts, IDictionary<string, string> answers) =>
            Keep(prompts.Where(p => answers != null && answers.ContainsKey(p.Name)).Select(p => new KeyValuePair<string, List<string>>(p.Column, new List<string> { answers[p.Name] })));

        /// <summary>The rows whose named columns each hold one of the values given for them; a column the table lacks, or no value, filters nothing.</summary>
        public Table Keep(IEnumerable<KeyValuePair<string, List<string>>> choices)
        {
            var table = this;
            foreach (var choice in choices)
            {
                int column = ColumnIndex(choice.Key ?? "");
                var values = choice.Value?.Where(v => !string.IsNullOrEmpty(v)).ToList();
                if (column >= 0 && values != null && values.Count > 0)
                    table = table.Keep(column, values);
            }
            return table;
        }

        /// <summary>The rows whose column holds one of the values (case aside).</summary>
        public Table Keep(int column, IEnumerable<string> values) =>
            new Table { Columns = Columns, Rows = Rows.Where(r => values.Any(v => string.Equals(v, r[column], StringComparison.OrdinalIgnoreCase))).ToList() };

        /// <summary>Reads CSV: comma-separated, fields in double quotes may hold commas, quotes ("") and line breaks.</summary>
        public static Table ReadCsv(string text)
        {
            var records = new List<string[]>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { fields.Add(field.ToString()); field.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    fields.Add(field.ToString()); field.Clear();
                    if (fields.Count > 1 || fields[0].Length > 0) records.Add(fields.ToArray());
                    fields.Clear();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || fields.Count > 0) { fields.Add(field.ToString()); records.Add(fields.ToArray()); }
            return new Table { Columns = records.Count > 0 ? records[0] : new string[0], Rows = records.Skip(1).ToList() };
        }
    }
}
