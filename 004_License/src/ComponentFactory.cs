using System.ComponentModel;

internal static class ComponentFactory
{
    internal static IContainer ade()
    {
        return new Container();
    }
}
