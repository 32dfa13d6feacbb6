namespace EnterpriseDT.Net.FtpServer.Utility
{
    /// <summary>
    /// Turns the value of a template field of an item into the value shown.
    /// </summary>
    public delegate object FieldValueFormatter(string fieldName, object item, object value);

    /// <summary>
    /// Computes the value of a template field that the item does not have.
    /// </summary>
    public delegate object FieldValueCalculator(string fieldName, object item);
}
