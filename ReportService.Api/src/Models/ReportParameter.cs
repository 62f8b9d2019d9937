/*
 * Holds one parameter as a name and a value, both strings; the empty constructor leaves both null.
 */
namespace ReportService.Api.Models
{
    public class ReportParameter
    {
        public ReportParameter()
        {
        }

        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
