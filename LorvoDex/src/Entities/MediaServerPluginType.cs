namespace LorvoDex.Entities
{
    /// <summary>
    /// Media Server Plugins are of two types -- output (that produce content or modify it, to be used as a content, such as montages) and input (that don't produce content or
    /// modify it, to be used as a control, not as a content)
    /// </summary>
    public enum MediaServerPluginType
    {
        Output,
        Input
    }
}
