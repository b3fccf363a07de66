/// <summary>
/// Mutable box around one string, read and replaced through GetValue and SetValue.
/// </summary>
internal sealed class StringHolder
{
    private string value;

    public string GetValue()
    {
        return value;
    }

    public void SetValue(string newValue)
    {
        value = newValue;
    }

    public StringHolder(string initialValue)
    {
        value = initialValue;
    }
}
