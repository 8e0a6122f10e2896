// Stand-in for Devart.Data.Oracle (dotConnect for Oracle): the ADO.NET members the program uses.
// No Oracle server can be had here, so opening a connection fails with an OracleException, as an
// unreachable server makes it fail; commands and adapters then fail the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Devart.Data.Oracle
{
    public enum OracleDbType { Int32, VarChar, NVarChar, Clob, Blob, Cursor }
    public enum OracleConnectMode { Default, SysDba, SysOper }

    public class OracleException : DbException
    {
        public OracleException(string message) : base(message) { }
        internal static OracleException Unreachable(string server) =>
            new OracleException("Unable to connect to the Oracle server" + (string.IsNullOrEmpty(server) ? "" : " " + server) + ": no server is reachable.");
    }

    public class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OracleConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }
        public OracleConnectMode ConnectMode { get; set; }
    }

    public class OracleConnection : DbConnection
    {
        public OracleConnection() { }
        public OracleConnection(string connectionString) { ConnectionString = connectionString; }
        public OracleConnectMode ConnectMode { get; set; }
        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => new OracleConnectionStringBuilder(ConnectionString ?? "").TryGetValue("Data Source", out var s) ? s?.ToString() : null;
        public override string ServerVersion => throw new InvalidOperationException("Connection is not opened.");
        /// <summary>
        /// Always Closed in this stub, since Open never succeeds; dotConnect reports Open after a
        /// successful Open.
        /// </summary>
        public override ConnectionState State => ConnectionState.Closed;
        public override void Open() => throw OracleException.Unreachable(DataSource);
        public override void Close() { }
        public override void ChangeDatabase(string databaseName) => throw new InvalidOperationException("Connection is not opened.");
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new InvalidOperationException("Connection is not opened.");
        protected override DbCommand CreateDbCommand() => new OracleCommand { Connection = this };
        public new OracleCommand CreateCommand() => (OracleCommand)CreateDbCommand();
    }

    public class OracleParameter : DbParameter
    {
        public OracleParameter() { }
        public OracleParameter(string name, OracleDbType type) { ParameterName = name; OracleDbType = type; }
        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.String;
    }

    public class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> items = new List<OracleParameter>();
        public new OracleParameter this[int index] { get => items[index]; set => items[index] = value; }
        public new OracleParameter this[string name] { get => items[IndexOf(name)]; set => items[IndexOf(name)] = value; }
        public OracleParameter Add(OracleParameter p) { items.Add(p); return p; }
        public OracleParameter Add(string name, OracleDbType type) => Add(new OracleParameter(name, type));
        // A value given here (an array for array binding) is the parameter's value.
        public OracleParameter Add(string name, object value) => Add(new OracleParameter { ParameterName = name, Value = value });
        public override int Add(object value) { items.Add((OracleParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => items.Clear();
        public override bool Contains(object value) => items.Contains(value as OracleParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public override int Count => items.Count;
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
        protected override DbParameter GetParameter(int index) => items[index];
        protected override DbParameter GetParameter(string name) => items[IndexOf(name)];
        public override int IndexOf(object value) => items.IndexOf(value as OracleParameter);
        public override int IndexOf(string name) => items.FindIndex(p => string.Equals(p.ParameterName, name, StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => items.Insert(index, (OracleParameter)value);
        public override void Remove(object value) => items.Remove(value as OracleParameter);
        public override void RemoveAt(int index) => items.RemoveAt(index);
        public override void RemoveAt(string name) => items.RemoveAt(IndexOf(name));
        protected override void SetParameter(int index, DbParameter value) => items[index] = (OracleParameter)value;
        protected override void SetParameter(string name, DbParameter value) => items[IndexOf(name)] = (OracleParameter)value;
        public override object SyncRoot => items;
    }

    public class OracleCommand : DbCommand
    {
        public OracleCommand() { }
        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }
        public new OracleConnection Connection { get => (OracleConnection)DbConnection; set => DbConnection = value; }
        public new OracleParameterCollection Parameters { get; } = new OracleParameterCollection();
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => Parameters;
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override void Prepare() => Fail();
        protected override DbParameter CreateDbParameter() => new OracleParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { Fail(); return null; }
        public new OracleDataReader ExecuteReader() { Fail(); return null; }
        public override int ExecuteNonQuery() { Fail(); return 0; }
        public override object ExecuteScalar() { Fail(); return null; }
        /// <summary>Array binding: runs the command once for iters rows of parameter values.</summary>
        public int ExecuteArray(int iters) { Fail(); return 0; }
        private void Fail() => throw OracleException.Unreachable(Connection?.DataSource);
    }

    /// <summary>Readers come only from a server, so none is ever made here.</summary>
    public abstract class OracleDataReader : DbDataReader { }

    public class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
        public OracleDataAdapter(string selectCommandText, OracleConnection connection) : this(new OracleCommand(selectCommandText, connection)) { }
        public OracleDataAdapter(string selectCommandText, string connectionString) : this(selectCommandText, new OracleConnection(connectionString)) { }
        public new OracleCommand SelectCommand { get => (OracleCommand)base.SelectCommand; set => base.SelectCommand = value; }
    }

    public class OracleCommandBuilder
    {
        /// <summary>
        /// Always throws here; dotConnect fills the command's Parameters from the stored
        /// procedure's definition on the server.
        /// </summary>
        public static void DeriveParameters(OracleCommand command) => throw OracleException.Unreachable(command.Connection?.DataSource);
    }

    /// <summary>
    /// Keeps its bytes in a MemoryStream in this stub; dotConnect's OracleLob reads and writes the
    /// LOB through its connection.
    /// </summary>
    public class OracleLob : Stream
    {
        public static readonly OracleLob NullClob = new OracleLob(OracleDbType.Clob);
        private readonly MemoryStream data = new MemoryStream();
        public OracleLob(OracleDbType type) { LobType = type; }
        public OracleDbType LobType { get; }
        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => true;
        public override long Length => data.Length;
        public override long Position { get => data.Position; set => data.Position = value; }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => data.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => data.Seek(offset, origin);
        public override void SetLength(long value) => data.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => data.Write(buffer, offset, count);
    }

    public static class OracleBinary
    {
        /// <summary>
        /// Null is DBNull.Value here and OracleBinary is a static class; in dotConnect OracleBinary
        /// is a value type and its Null field is itself an OracleBinary.
        /// </summary>
        public static readonly object Null = DBNull.Value;
    }

    public class OracleClientFactory : DbProviderFactory
    {
        public static readonly OracleClientFactory Instance = new OracleClientFactory();
        public override DbConnection CreateConnection() => new OracleConnection();
        public override DbCommand CreateCommand() => new OracleCommand();
        public override DbParameter CreateParameter() => new OracleParameter();
        public override DbDataAdapter CreateDataAdapter() => new OracleDataAdapter(new OracleCommand());
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new OracleConnectionStringBuilder("");
    }
}
