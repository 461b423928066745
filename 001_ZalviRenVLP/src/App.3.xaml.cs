namespace ZalviRen.VLP {
    /// <summary>
    /// foreground is true when the app comes to the foreground.
    /// </summary>
    public delegate void OnApplicationStateChanged(bool foreground);
}
