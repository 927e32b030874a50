/*
 * Gives each connection strategy type its own properties model, seeded at construction from that
 * strategy's default values. The base constructor reads every default through
 * IConnectionParametersControl and writes it back through that same interface. A derived class
 * that lists the interface again and declares public properties with matching names re-implements
 * those members, so the writes for them land in its public properties. Members a derived class
 * leaves out still map to the base's explicit auto-properties, which keep their values out of
 * sight of the public surface. No further call is needed: the public properties hold the defaults
 * once construction ends.
 */
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Native.Sql.ConnectionStrategies;
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.DataAccess.Wizard.Presenters;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
    public abstract class ConnectionPropertiesModelBase : IConnectionParametersControl {
        /// <summary>
        /// Read only by UpdateValues during construction, so a later change to the strategy's
        /// defaults does not reach a model that already exists.
        /// </summary>
        readonly IConnectionParametersStrategy strategy;

        protected ConnectionPropertiesModelBase(IConnectionParametersStrategy strategy) {
            this.strategy = strategy;
            // Runs inside the base constructor, so the interface writes reach the most-derived
            // class's properties before that class's own constructor body runs; an assignment
            // added to a derived constructor would overwrite the seeded default.
            UpdateValues();
        }

        /// <summary>
        /// Assigns nineteen of the interface's twenty-one members; MySqlSslMode and
        /// ServerNameLookup are never assigned, so they start at their type defaults (the enum's
        /// zero value and null).
        /// </summary>
        void UpdateValues() {
            // Writing through the interface is what routes each value to a derived class's public
            // property wherever one re-implements that member; the base's explicit members have no
            // public name to assign otherwise.
            IConnectionParametersControl control = this;
            // Index defaults are cast straight to the enums with no range check, so an index
            // outside the defined members gives an undefined enum value rather than an exception.
            control.AuthTypeBigQuery = (BigQueryAuthorizationType)strategy.GetDefaultIndex(ConnectionParameterEdits.BigQueryAuthorizationType);
            control.AuthTypeMsSql = (MsSqlAuthorizationType)strategy.GetDefaultIndex(ConnectionParameterEdits.MsSqlAuthorizationType);
            // Text defaults are stored exactly as GetDefaultText returns them, with no trimming or
            // parsing; Port, for instance, stays a string.
            control.CustomString = strategy.GetDefaultText(ConnectionParameterEdits.CustomString);
            control.Database = strategy.GetDefaultText(ConnectionParameterEdits.Database);
            control.DataSetID = strategy.GetDefaultText(ConnectionParameterEdits.DataSetID);
            control.FileName = strategy.GetDefaultText(ConnectionParameterEdits.FileName);
            control.Hostname = strategy.GetDefaultText(ConnectionParameterEdits.Hostname);
            control.KeyFileName = strategy.GetDefaultText(ConnectionParameterEdits.KeyFileName);
            control.OAuthClientID = strategy.GetDefaultText(ConnectionParameterEdits.OAuthClientID);
            control.OAuthClientSecret = strategy.GetDefaultText(ConnectionParameterEdits.OAuthClientSecret);
            control.OAuthRefreshToken = strategy.GetDefaultText(ConnectionParameterEdits.OAuthRefreshToken);
            control.Password = strategy.GetDefaultText(ConnectionParameterEdits.Password);
            control.Port = strategy.GetDefaultText(ConnectionParameterEdits.Port);
            control.ProjectID = strategy.GetDefaultText(ConnectionParameterEdits.ProjectID);
            // True for every index except 1: index 0 gives true, 1 gives false, 2 gives true
            // again.
            control.ServerBased = strategy.GetDefaultIndex(ConnectionParameterEdits.ServerBased) != 1;
            control.ServerName = strategy.GetDefaultText(ConnectionParameterEdits.ServerName);
            control.ServerTypeAdvantage = (AdvantageServerType)strategy.GetDefaultIndex(ConnectionParameterEdits.ServerTypeAdvantage);
            control.ServiceEmail = strategy.GetDefaultText(ConnectionParameterEdits.ServiceEmail);
            control.UserName = strategy.GetDefaultText(ConnectionParameterEdits.UserName);
        }

        /// <summary>
        /// These explicit auto-properties store any member a derived model doesn't re-implement;
        /// such values can then be read or changed only through an IConnectionParametersControl
        /// reference.
        /// </summary>
        BigQueryAuthorizationType IConnectionParametersControl.AuthTypeBigQuery { get; set; }
        MsSqlAuthorizationType IConnectionParametersControl.AuthTypeMsSql { get; set; }
        string IConnectionParametersControl.CustomString { get; set; }
        string IConnectionParametersControl.Database { get; set; }
        string IConnectionParametersControl.DataSetID { get; set; }
        string IConnectionParametersControl.FileName { get; set; }
        string IConnectionParametersControl.Hostname { get; set; }
        string IConnectionParametersControl.KeyFileName { get; set; }
        string IConnectionParametersControl.OAuthClientID { get; set; }
        string IConnectionParametersControl.OAuthClientSecret { get; set; }
        string IConnectionParametersControl.OAuthRefreshToken { get; set; }
        string IConnectionParametersControl.Password { get; set; }
        string IConnectionParametersControl.Port { get; set; }
        MySqlSslMode IConnectionParametersControl.MySqlSslMode { get; set; }
        string IConnectionParametersControl.ProjectID { get; set; }
        bool IConnectionParametersControl.ServerBased { get; set; }
        string IConnectionParametersControl.ServerName { get; set; }
        string IConnectionParametersControl.ServerNameLookup { get; set; }
        AdvantageServerType IConnectionParametersControl.ServerTypeAdvantage { get; set; }
        string IConnectionParametersControl.ServiceEmail { get; set; }
        string IConnectionParametersControl.UserName { get; set; }
    }

    /// <summary>
    /// Listing the interface again is what makes CustomString below take over that member; without
    /// it the base's explicit property would receive the default and this one would stay null.
    /// </summary>
    public class CustomConnectionStringPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public CustomConnectionStringPropertiesModel(CustomConnectionStrategy strategy) : base(strategy) { }

        /// <summary>
        /// Virtual, so an override in a further subclass receives the seeded value from the base
        /// constructor before that subclass's constructor body has run.
        /// </summary>
        public virtual string CustomString { get; set; }
    }

    /// <summary>
    /// Re-maps only FileName and Password; the other seeded defaults, such as ServerName, stay in
    /// the base's explicit storage.
    /// </summary>
    public class Access2007ConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public Access2007ConnectionPropertiesModel(Access2007Strategy strategy) : base(strategy) { }

        public virtual string FileName { get; set; }
        public virtual string Password { get; set; }
    }

    /// <summary>
    /// Adds UserName to the FileName and Password pair, so three of the strategy's text defaults
    /// become visible here.
    /// </summary>
    public class Access97ConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public Access97ConnectionPropertiesModel(Access97Strategy strategy) : base(strategy) { }

        public virtual string FileName { get; set; }
        public virtual string Password { get; set; }
        public virtual string UserName { get; set; }
    }

    /// <summary>
    /// Takes only an MsSqlServerStrategy, so every default comes from that strategy, including the
    /// authorization type cast from its default index.
    /// </summary>
    public class MSSqlServerConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public MSSqlServerConnectionPropertiesModel(MsSqlServerStrategy strategy) : base(strategy) { }

        public virtual MsSqlAuthorizationType AuthTypeMsSql { get; set; }
        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
    }

    /// <summary>
    /// Exposes the same FileName and Password pair as Access2007ConnectionPropertiesModel; the
    /// strategy type it requires is the only difference.
    /// </summary>
    public class MSSqlServerCEConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public MSSqlServerCEConnectionPropertiesModel(MsSqlServerCeStrategy strategy) : base(strategy) { }

        public virtual string FileName { get; set; }
        public virtual string Password { get; set; }
    }

    /// <summary>
    /// Has no Database or Port property, so the strategy's defaults for those are still written,
    /// but only into the base's explicit members.
    /// </summary>
    public class OracleConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public OracleConnectionPropertiesModel(OracleStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
    }

    /// <summary>
    /// Re-maps ServerName, UserName, Password, Database and Port, the same five text members that
    /// most of the models below expose.
    /// </summary>
    public class AmazonRedshiftConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public AmazonRedshiftConnectionPropertiesModel(AmazonRedshiftStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    public class BigQueryConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public BigQueryConnectionPropertiesModel(BigQueryStrategy strategy) : base(strategy) { }

        public virtual string ProjectID { get; set; }
        public virtual string DataSetID { get; set; }

        /// <summary>
        /// Seeded by casting the strategy's default index; each key-file and OAuth member below
        /// gets its own default text, whichever authorization type that index selects.
        /// </summary>
        public virtual BigQueryAuthorizationType AuthTypeBigQuery { get; set; }
        public virtual string KeyFileName { get; set; }
        public virtual string ServiceEmail { get; set; }
        public virtual string OAuthClientID { get; set; }
        public virtual string OAuthClientSecret { get; set; }
        public virtual string OAuthRefreshToken { get; set; }
    }

    /// <summary>
    /// Its five values come from the TeradataStrategy's defaults, and nothing here checks them.
    /// </summary>
    public class TeradataConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public TeradataConnectionPropertiesModel(TeradataStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    public class FirebirdConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public FirebirdConnectionPropertiesModel(FirebirdStrategy strategy) : base(strategy) { }

        /// <summary>
        /// The only model that re-maps ServerBased, so its public surface alone shows the "index is
        /// not 1" result computed in UpdateValues.
        /// </summary>
        public virtual bool ServerBased { get; set; }
        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// Built only from a Db2Strategy; its public properties hold that strategy's defaults once the
    /// base constructor returns.
    /// </summary>
    public class Db2ConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public Db2ConnectionPropertiesModel(Db2Strategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// MySqlSslMode is not re-mapped here and is never seeded, so it stays at its default and is
    /// reachable only through the interface.
    /// </summary>
    public class MySqlConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public MySqlConnectionPropertiesModel(MySqlStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// The constructor body is empty; all starting values are written by the base constructor
    /// before it runs.
    /// </summary>
    public class PervasiveConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public PervasiveConnectionPropertiesModel(PervasiveStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// Password, like the other members, starts as whatever default text the PostgreStrategy
    /// supplies.
    /// </summary>
    public class PostgreConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public PostgreConnectionPropertiesModel(PostgreStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// ServerTypeAdvantage is seeded by UpdateValues but not re-mapped here, so it can be read or
    /// changed only through the interface.
    /// </summary>
    public class AdvantageConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public AdvantageConnectionPropertiesModel(AdvantageStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// Built only from an AseStrategy; its five text members start with that strategy's defaults.
    /// </summary>
    public class AseConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public AseConnectionPropertiesModel(AseStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// Built only from an AsaStrategy; its five text members start with that strategy's defaults.
    /// </summary>
    public class AsaConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public AsaConnectionPropertiesModel(AsaStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// Exposes the same five text members as the server models, each seeded from the
    /// SQLiteStrategy's default text.
    /// </summary>
    public class SQLiteConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public SQLiteConnectionPropertiesModel(SQLiteStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// Seeded entirely by the base constructor from the VistaDbStrategy passed in.
    /// </summary>
    public class VistaDbConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public VistaDbConnectionPropertiesModel(VistaDbStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// Seeded entirely by the base constructor from the VistaDb5Strategy passed in.
    /// </summary>
    public class VistaDb5ConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public VistaDb5ConnectionPropertiesModel(VistaDb5Strategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }

    /// <summary>
    /// Like every model above, each of its public members that matches an interface name receives
    /// its default through the interface during the base constructor.
    /// </summary>
    public class XmlFileConnectionPropertiesModel : ConnectionPropertiesModelBase, IConnectionParametersControl {
        public XmlFileConnectionPropertiesModel(XmlFileStrategy strategy) : base(strategy) { }

        public virtual string ServerName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Database { get; set; }
        public virtual string Port { get; set; }
    }
}
