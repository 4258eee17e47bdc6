// Stands in for SimpleJSON: the files only import it (a namespace exists in an assembly only through a type).
namespace SimpleJSON { class Imported { } }
