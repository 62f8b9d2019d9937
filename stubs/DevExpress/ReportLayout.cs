// Stand-in for DevExpress (XtraReports layout): the stand-in's own text format for SaveLayout/LoadLayout.
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Sql;

namespace DevExpress.XtraReports.UI
{
    /// <summary>
    /// UTF-8 text, one "Key=Value" per line after a header line. A "Parameter" line starts a parameter
    /// and the "Parameter.*" lines after it belong to it; a missing line means null. Values escape
    /// backslash, CR and LF as \\, \r, \n. Example:
    /// <code>
    /// DevExpress stand-in report layout 1
    /// Name=Sales
    /// Parameter=Customer
    /// Parameter.Type=System.String
    /// Parameter.Value=ACME
    /// SqlDataSource.ConnectionName=Local
    /// MsSql.ServerName=127.0.0.1,14330
    /// MsSql.DatabaseName=Sales
    /// MsSql.AuthorizationType=SqlServer
    /// MsSql.UserName=sa
    /// MsSql.Password=secret
    /// </code>
    /// </summary>
    internal static class ReportLayout
    {
        private const string Header = "DevExpress stand-in report layout 1";

        /// <summary>
        /// Only the report name, its parameters and an SqlDataSource with MS SQL connection
        /// parameters are written, while DevExpress's SaveLayout writes a REPX layout of the whole
        /// report, bands and controls included.
        /// </summary>
        public static void Write(XtraReport report, Stream stream)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, leaveOpen: true))
            {
                writer.WriteLine(Header);
                Line(writer, "Name", report.Name);
                foreach (var parameter in report.Parameters)
                {
                    var type = parameter.Type ?? parameter.Value?.GetType() ?? typeof(string);
                    writer.WriteLine("Parameter=" + Escape(parameter.Name ?? ""));
                    Line(writer, "Parameter.Type", type.Assembly == typeof(object).Assembly ? type.FullName : type.AssemblyQualifiedName);
                    if (parameter.Value != null)
                        Line(writer, "Parameter.Value", TypeDescriptor.GetConverter(type).ConvertToInvariantString(parameter.Value));
                }

                if (report.DataSource is SqlDataSource dataSource)
                {
                    writer.WriteLine("SqlDataSource.ConnectionName=" + Escape(dataSource.ConnectionName ?? ""));
                    if (dataSource.ConnectionParameters is MsSqlConnectionParameters p)
                    {
                        Line(writer, "MsSql.ServerName", p.ServerName);
                        Line(writer, "MsSql.DatabaseName", p.DatabaseName);
                        Line(writer, "MsSql.AuthorizationType", p.AuthorizationType.ToString());
                        Line(writer, "MsSql.UserName", p.UserName);
                        Line(writer, "MsSql.Password", p.Password);
                    }
                }
            }
        }

        /// <summary>
        /// Reads only this stub's format. A REPX file saved by DevExpress fails the header check
        /// and throws FormatException, and so does any key outside the set that Write produces.
        /// </summary>
        public static void Read(XtraReport report, Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, leaveOpen: true))
            {
                if (reader.ReadLine() != Header)
                    throw new FormatException("The stream does not hold a layout written by XtraReport.SaveLayout.");

                report.Name = null;
                report.Parameters.Clear();
                report.DataSource = null;
                Parameter parameter = null;
                string valueText = null;
                SqlDataSource dataSource = null;
                MsSqlConnectionParameters sql = null;

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0) continue;
                    var split = line.IndexOf('=');
                    if (split < 0) throw new FormatException("Layout line without '=': " + line);
                    var key = line.Substring(0, split);
                    var value = Unescape(line.Substring(split + 1));

                    if (key != "Parameter.Type" && key != "Parameter.Value")
                    {
                        SetValue(parameter, valueText);
                        parameter = null;
                    }

                    switch (key)
                    {
                        case "Name": report.Name = value; break;
                        case "Parameter":
                            parameter = new Parameter { Name = value };
                            valueText = null;
                            report.Parameters.Add(parameter);
                            break;
                        case "Parameter.Type": Current(parameter, key).Type = Type.GetType(value) ?? typeof(string); break;
                        case "Parameter.Value": Current(parameter, key); valueText = value; break;
                        case "SqlDataSource.ConnectionName":
                            report.DataSource = dataSource = new SqlDataSource { ConnectionName = value };
                            sql = null;
                            break;
                        case "MsSql.ServerName": Sql().ServerName = value; break;
                        case "MsSql.DatabaseName": Sql().DatabaseName = value; break;
                        case "MsSql.AuthorizationType":
                            Sql().AuthorizationType = (MsSqlAuthorizationType)Enum.Parse(typeof(MsSqlAuthorizationType), value);
                            break;
                        case "MsSql.UserName": Sql().UserName = value; break;
                        case "MsSql.Password": Sql().Password = value; break;
                        default: throw new FormatException("Unknown layout key: " + key);
                    }
                }

                SetValue(parameter, valueText);

                MsSqlConnectionParameters Sql()
                {
                    if (dataSource == null) throw new FormatException("MsSql lines must follow SqlDataSource.ConnectionName.");
                    if (sql == null)
                        dataSource.ConnectionParameters = sql =
                            new MsSqlConnectionParameters(null, null, null, null, MsSqlAuthorizationType.Windows);
                    return sql;
                }
            }
        }

        private static Parameter Current(Parameter parameter, string key) =>
            parameter ?? throw new FormatException(key + " must follow a Parameter line.");

        private static void SetValue(Parameter parameter, string valueText)
        {
            if (parameter != null && valueText != null)
                parameter.Value = TypeDescriptor.GetConverter(parameter.Type).ConvertFromInvariantString(valueText);
        }

        private static void Line(TextWriter writer, string key, string value)
        {
            if (value != null) writer.WriteLine(key + "=" + Escape(value));
        }

        private static string Escape(string value) =>
            value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");

        private static string Unescape(string value)
        {
            var result = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] != '\\' || i + 1 == value.Length) { result.Append(value[i]); continue; }
                var next = value[++i];
                result.Append(next == 'r' ? '\r' : next == 'n' ? '\n' : next);
            }
            return result.ToString();
        }
    }
}

