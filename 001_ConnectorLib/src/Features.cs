namespace ConnectorLib
{
    /// <summary>
    /// Tells which named features a connector supports.
    /// </summary>
    public interface IFeatureAware
    {
        bool IsSupported(string feature);
    }

    /// <summary>
    /// Supports every feature.
    /// </summary>
    public class AllFeatures : IFeatureAware
    {
        public bool IsSupported(string feature) => true;
    }
}
