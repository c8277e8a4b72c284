namespace ConnectorLib.Patches
{
    /// <summary>
    /// A patch that <see cref="IROMProcessor.PatchROM"/> applies to an open ROM.
    /// </summary>
    public interface IROMPatch { }
}
