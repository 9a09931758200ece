using Xunit;

// The program's managers (SimEngine, ModelManager, SQLiteDB, XmlDB) are singletons: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
