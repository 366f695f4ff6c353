namespace Calvalin.Mbm.Internal
{
    // ATTACH MODE READ/SET.
    internal enum ATTACH_MODE
    {
        /// <summary>
        /// Numeric values are explicit, so other code may exchange them as integers; keep them
        /// unchanged.
        /// </summary>
        ATTACH_MODE_PS_CS = 0,     //> Attach to network both on CS and PS.
        ATTACH_MODE_CS_ONLY = 1,   //> Attach to network on CS only.
        ATTACH_MODE_PS_ONLY = 2,   //> Attach to network on PS only.
    }
}
