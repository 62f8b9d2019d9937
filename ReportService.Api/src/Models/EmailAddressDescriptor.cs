namespace ReportService.Api.Models
{
    /// <summary>
    /// An address, or a distribution list name starting with "#".
    /// </summary>
    public class EmailAddressDescriptor
    {
        public string DisplayName { get; set; } = "";
        public string EmailAddress { get; set; }

        public override string ToString() => string.IsNullOrWhiteSpace(DisplayName) ? EmailAddress : $"{DisplayName} <{EmailAddress}>";
    }
}
