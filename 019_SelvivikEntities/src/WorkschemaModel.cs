using System;
using System.Xml.Serialization;
using Selvivik.Common;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Newtonsoft.Json;
using System.Linq;
using System.Web;
using System.Windows;
using BusinessObjects.DSWS.Session;
using Selvivik.Common.Data;

namespace Selvivik.Entities;

/// <summary>
/// Database model flagged as a work-schema connection, limited to Oracle and PostgreSQL.
/// </summary>
[XmlInclude(typeof(WorkschemaModel))]
public class WorkschemaModel : DBModel
{
    private Array _dBTypeConnectionsList;

    [XmlIgnore]
    [JsonIgnore]
    public override Array DBTypeConnectionsList
    {
        get
        {
            // A new two-entry array is built on every read, so callers never share the returned
            // array.
            Enum[] array = new Enum[2]
            {
                SupportedDBType_Connection.Oracle,
                SupportedDBType_Connection.PostgreSql
            };
            _dBTypeConnectionsList = array;
            return _dBTypeConnectionsList;
        }
    }

    public WorkschemaModel()
    {
        IsWorkschemaConnection = true;
    }

    /// <summary>
    /// Copies a database model through a JSON round trip, then sets the fields the round trip may
    /// not carry. Returns null if any step throws; the exception is logged, not rethrown.
    /// </summary>
    public static WorkschemaModel GetInstance(DBModel dbModel, bool changeName = false)
    {
        WorkschemaModel workschemaModel = null;
        try
        {
            string value = JsonConvert.SerializeObject(dbModel);
            workschemaModel = JsonConvert.DeserializeObject<WorkschemaModel>(value);
            workschemaModel.DBType_Connection = dbModel.DBType_Connection;
            workschemaModel.Id = dbModel.Id;
            workschemaModel.IsWorkschemaConnection = true;
            workschemaModel.ModelType = BIModelType.Database;
            if (dbModel.Repository != null)
            {
                // The repository is cloned so that changing its database name below does not alter
                // the source model's repository.
                workschemaModel.Repository = dbModel.Repository.Clone();
                if (workschemaModel.DBType_Connection == SupportedDBType_Connection.Oracle)
                {
                    // For Oracle the user name is used as both database and database name.
                    workschemaModel.Repository.Database = workschemaModel.Repository.UserName;
                    workschemaModel.Repository.DatabaseName = workschemaModel.Repository.UserName;
                }
                else if (workschemaModel.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                {
                    workschemaModel.Repository.Database = workschemaModel.Repository.Database;
                }
            }
            if (changeName)
            {
                new Random().Next(999, 999999);
                // With changeName the name is always the fixed "Workschema"; the random number
                // drawn above is not used.
                workschemaModel.Name = "Workschema";
            }
        }
        catch (Exception exception)
        {
            Logger4Net.WriteException(exception);
        }
        return workschemaModel;
    }

    /// <summary>
    /// Builds a work-schema model from a repository; returns null and logs if any step throws.
    /// </summary>
    public static WorkschemaModel GetInstance(Repository repositoryModel, bool changeName = false)
    {
        WorkschemaModel workschemaModel = null;
        try
        {
            string value = JsonConvert.SerializeObject(repositoryModel);
            workschemaModel = JsonConvert.DeserializeObject<WorkschemaModel>(value);
            // If the repository type has no matching supported name, the type falls back to
            // Oracle.
            SupportedDBType_Connection result = SupportedDBType_Connection.Oracle;
            Enum.TryParse<SupportedDBType_Connection>(repositoryModel.DBType.ToString(), ignoreCase: true, out result);
            workschemaModel.DBType_Connection = result;
            workschemaModel.IsWorkschemaConnection = true;
            workschemaModel.Id = repositoryModel.Id;
            workschemaModel.ModelType = BIModelType.Database;
            workschemaModel.Repository = repositoryModel.Clone();
            if (result == SupportedDBType_Connection.Oracle)
            {
                workschemaModel.Repository.Database = workschemaModel.Repository.UserName;
                workschemaModel.Repository.DatabaseName = workschemaModel.Repository.UserName;
            }
            else if (result == SupportedDBType_Connection.PostgreSql)
            {
                workschemaModel.Repository.Database = workschemaModel.Repository.Database;
            }
            workschemaModel.ConnectionString = repositoryModel.ConnectionString;
            if (changeName)
            {
                // Suffix in the range 999 to 999998, so repeated calls usually, but not always,
                // give distinct names.
                int num = new Random().Next(999, 999999);
                workschemaModel.Name = $"Workschema_{num}";
            }
        }
        catch (Exception exception)
        {
            Logger4Net.WriteException(exception);
        }
        return workschemaModel;
    }

    /// <summary>
    /// Creates a deep copy of the current <see cref="WorkschemaModel"/> instance by
    /// serializing and then deserializing it.
    /// </summary>
    /// <remarks>
    /// The cloned model has all CHILD nodes removed from <see cref="WorkschemaModel.Children"/>. 
    /// 
    /// If this instance has a non-null <see cref="WorkschemaModel.Parent"/>, the
    /// clone's <see cref="WorkschemaModel.Parent"/> property is set to a cloned copy
    /// of that parent so the ancestor chain in the cloned object graph is independent
    /// of the original one.
    /// 
    /// Note: Serialization uses <see cref="Selvivik.Common.Helper.XmlHelper"/>,
    /// so the model and its members must be serializable by that helper.
    /// </remarks>
    /// <returns>
    /// A new <see cref="WorkschemaModel"/> instance that is an independent copy
    /// of this model (including its deep-cloned parent when present).
    /// </returns>
    public WorkschemaModel Clone()
    {
        var XmlAsString = XmlHelper.Serialize(this);
        var cloneObj = XmlHelper.Deserialize<WorkschemaModel>(XmlAsString);
        // Children are dropped from the copy; the parent is cloned separately so the copy shares
        // no ancestors with the original.
        cloneObj.Children.Clear();
        if (Parent != null)
        {
            cloneObj.Parent = Parent.Clone();
        }
        return cloneObj;
    }

    /// <summary>
    /// Only posts a debug status message; no scripts are run by this method.
    /// </summary>
    public void ExecuteWorschemaScripts(LogDelegate logCallBack = null)
    {
        PostStatus(logCallBack, "Executing Workschema Scripts");
    }

    private static void PostStatus(LogDelegate logCallBack, string statusMessage)
    {
        // The callback is optional; without it the message is dropped.
        if (logCallBack != null)
        {
            logCallBack(LogLevel.Debug, statusMessage);
        }
    }
}
