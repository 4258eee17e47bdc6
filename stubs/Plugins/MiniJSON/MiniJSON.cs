// Stands in for MiniJSON: the files only import it (a namespace exists in an assembly only through a type).
namespace MiniJSON { class Imported { } }
