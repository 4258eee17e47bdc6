// Namespaces of the studio's own modules that some files still import; their types are global.
namespace PersistentUpdate { }
namespace RenmeVia.BalanceTables { }
