using System.Windows;
using Selvivik.Entities;

namespace Rules
{
    /// <summary>
    /// The query builder of a database compare: one query over the source model and one over the
    /// target model, each built with the rule query builder, handed back in SourceQuery and
    /// TargetQuery when closed with OK.
    /// </summary>
    public partial class EtlRulesControl : Window
    {
        private readonly DBModel targetModel;
        private readonly DBModel sourceModel;
        private readonly string sourceModelXml;
        private readonly string targetModelXml;

        /// <summary>
        /// targetModel / sourceModel: the connections whose data models are listed; sourceModelXml /
        /// targetModelXml: their data models as XML when given. The other arguments are taken as the
        /// callers pass them; the builder does not use them.
        /// </summary>
        public EtlRulesControl(DBModel targetModel, DBModel sourceModel, int ruleId, int modelId, int sourceId, int targetId, string msgType,
            string sourceModelXml, string targetModelXml, bool isEdit)
        {
            InitializeComponent();
            this.targetModel = targetModel;
            this.sourceModel = sourceModel;
            this.sourceModelXml = sourceModelXml;
            this.targetModelXml = targetModelXml;
        }

        public string RuleName { get; set; }

        public RuleQuery SourceQuery { get; } = new RuleQuery();

        public RuleQuery TargetQuery { get; } = new RuleQuery();

        private void btnSource_Click(object sender, RoutedEventArgs e)
        {
            txtSource.Text = Build(sourceModel, sourceModelXml, SourceQuery);
        }

        private void btnTarget_Click(object sender, RoutedEventArgs e)
        {
            txtTarget.Text = Build(targetModel, targetModelXml, TargetQuery);
        }

        private string Build(DBModel model, string modelXml, RuleQuery query)
        {
            CustomRulesControl builder = new CustomRulesControl(model, false, string.Empty, string.Empty, 0, string.Empty, 0)
            {
                Owner = this,
                ModelString = modelXml,
                RuleName = RuleName,
                isCustomSQL = true
            };
            builder.LoadFromXml(query.SaveToString());
            if (builder.ShowDialog() == true)
            {
                query.LoadFromString(builder.Query.SaveToString());
            }
            return query.Result.SQL;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
