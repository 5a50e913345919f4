namespace MagnuM.Resources {
    
    /// <summary>
    ///   Entry point of the resources assembly; App calls Init to make sure it is loaded.
    /// </summary>
    public static class Resources {
        
        public static void Init() {
        }
    }
}
