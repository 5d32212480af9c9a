// Stands in for the Facebook SDK for Unity: the scripts name the namespace with `using` and call none of it.
namespace Facebook.Unity { }
