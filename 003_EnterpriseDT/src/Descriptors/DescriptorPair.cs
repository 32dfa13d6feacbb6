namespace Descriptors{internal class DescriptorPair{public DescriptorPair(){}
/// <summary>
    /// The label.
    /// </summary>
    private string label;
/// <summary>
    /// The description.
    /// </summary>
    private string description;
/// <summary>
    /// Gets the label.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string GetLabel(){return label;}
/// <summary>
    /// Sets the label.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
public void SetLabel(string val){label=val;}
/// <summary>
    /// Gets the description.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string GetDescription(){return description;}
/// <summary>
    /// Sets the description.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void SetDescription(string val){description=val;}}}
