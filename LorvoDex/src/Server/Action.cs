namespace LorvoDex.Server
{
    public enum Action
    {
        COPY, // webentry needs copy to/from local cache
        WAIT  // used by webentry to know when to wait for someting to convert. 
    }
}
