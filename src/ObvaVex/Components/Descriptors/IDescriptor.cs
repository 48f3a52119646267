namespace ObvaVex.Components.Descriptors
{
    /// <summary>
    /// Represents a descriptor: a class that describes a component of another type, found through
    /// the <see cref="DescriptorHelper"/>.
    /// </summary>
    public interface IDescriptor
    {
    }
}
