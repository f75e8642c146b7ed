namespace GameLogic
{
    /// <summary>
    /// Base of an SDK wrapper held by SdkMgr. Callers talk to it by message key.
    /// </summary>
    public abstract class SdkController
    {
        public abstract void OnRegister();
        public abstract void OnUnregister();
        public abstract void Startup();
        public abstract void SendMessage(string msgKey, params object[] args);

        /// <summary>
        /// Asks the SDK for a value; an unknown key gives default(T).
        /// </summary>
        public virtual T Call<T>(string msgKey)
        {
            return default(T);
        }
    }
}
