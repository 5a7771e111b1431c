namespace RalsaFen.Db.Client46 {
    /// <summary>
    /// Where the records are kept; Base sends the lower-cased name as storageType.
    /// </summary>
    public enum StorageType {
        Service
    }
}
