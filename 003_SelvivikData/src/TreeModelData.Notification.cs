/*
 * Builds an HTML mail of a test run's results and sends it over SMTP. The overload that takes a
 * notification view picks the recipients by notification type, and it checks whether any result
 * cell reads as a failure. It then joins the addresses with ';' and passes them to the overload
 * that takes text. That overload splits the addresses again and builds the message, whose body is
 * a run-id line followed by the table from Parse_Email_Data. It then sets up the SMTP client from
 * the repository's mail server settings and sends the message.
 */
namespace Selvivik.Data {
    using Selvivik.Entities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Net;
    using System.Net.Mail;
    using System.Text;

    public partial class TreeModelData
    {
        /// <summary>
        /// The run's results as an HTML table headed by the plan's name, with every cell encoded.
        /// </summary>
        public string Parse_Email_Data(TestPlan testPlan, DataTable data)
        {
            var html = new StringBuilder();
            // The plan name, every header and every cell are HTML-encoded, so markup in the data
            // shows as text and cannot break the table.
            html.Append("<h3>").Append(WebUtility.HtmlEncode(testPlan.Name)).Append("</h3>");
            html.Append("<table border=\"1\" cellpadding=\"3\" style=\"border-collapse:collapse\"><tr>");
            // Header cells follow the column order, which matches the order of each row's
            // ItemArray, so every cell sits under its own header.
            foreach (DataColumn column in data.Columns)
                html.Append("<th>").Append(WebUtility.HtmlEncode(column.ColumnName)).Append("</th>");
            html.Append("</tr>");
            foreach (DataRow row in data.Rows)
            {
                html.Append("<tr>");
                foreach (object cell in row.ItemArray)
                    html.Append("<td>").Append(WebUtility.HtmlEncode(Convert.ToString(cell))).Append("</td>");
                html.Append("</tr>");
            }
            return html.Append("</table>").ToString();
        }

        /// <summary>
        /// Mails the run's results to the plan's subscribers: every subscription and all-notification
        /// contact, and failures-only contacts when a result reads as a failure.
        /// </summary>
        public void SendNotificationEmail(DataTable data, TestPlan testPlan, ICollectionView notify, int runId)
        {
            // Only the start of each cell is checked, ignoring case: "FAILED" and "failure" count
            // as failures, while "Not failed" does not. One such cell in any column is enough.
            bool failed = data.Rows.Cast<DataRow>().Any(r => r.ItemArray.Any(c => Convert.ToString(c).StartsWith("Fail", StringComparison.OrdinalIgnoreCase)));
            // A null view gives no recipients, so the text overload returns without sending.
            // Failures-only contacts are included only when the check above found a failure.
            var recipients = notify == null ? new List<string>() : notify.Cast<Notification>()
                .Where(n => n.Notification_Type == Notification.NotificationType.SubscriptionType
                         || n.Notification_Type == Notification.NotificationType.AllNotifications
                         || (failed && n.Notification_Type == Notification.NotificationType.FailuresOnly))
                .Select(n => n.EmailAddress).ToList();
            // The addresses are joined with ';', which is one of the separators the text overload
            // splits on.
            SendNotificationEmail(data, testPlan, string.Join(";", recipients), runId);
        }

        /// <summary>
        /// Mails the run's results to the addresses given (separated by ';' or ','), through the
        /// repository's mail server settings. Nothing is sent without an address.
        /// </summary>
        public void SendNotificationEmail(DataTable data, TestPlan testPlan, string emailIds, int runId)
        {
            var addresses = (emailIds ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
            if (addresses.Count == 0)
                return;
            // The settings are read once, so the client and the sender use the same values.
            SMTPSettingsModel smtp = SMTPSettings;
            using (var message = new MailMessage())
            using (var client = new SmtpClient(smtp.SMTPServer))
            {
                message.From = new MailAddress(smtp.UserName);
                addresses.ForEach(a => message.To.Add(a));
                message.Subject = "Test Plan [TestPlanName] run completed".Replace("[TestPlanName]", testPlan.Name);
                message.IsBodyHtml = true;
                message.Body = "<p>Run Id: " + runId + "</p>" + Parse_Email_Data(testPlan, data);
                int port;
                // A port that cannot be parsed keeps the client's default port.
                if (int.TryParse(smtp.Port, out port))
                    client.Port = port;
                int timeout;
                // The stored timeout is read as seconds: "30" becomes 30000 ms. Zero, negative or
                // non-numeric values keep the default.
                if (int.TryParse(smtp.Timeout, out timeout) && timeout > 0)
                    client.Timeout = timeout * 1000;
                client.EnableSsl = smtp.EnableSSL;
                // The credential is keyed by server, client.Port and the authentication type's
                // name, so the port must already be set above.
                if (smtp.Authentication_Type != SMTP_Auth_Types.None)
                {
                    var credentials = new CredentialCache();
                    credentials.Add(smtp.SMTPServer, client.Port, smtp.Authentication_Type.ToString(), new NetworkCredential(smtp.UserName, smtp.Password));
                    client.Credentials = credentials;
                }
                // Send runs synchronously and any failure reaches the caller. The using blocks
                // dispose the message and the client either way.
                client.Send(message);
            }
        }
    }
}
