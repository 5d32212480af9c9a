// Stands in for the Boomlagoon JSON add-on: the scripts name the namespace with `using` and call none of it.
namespace Boomlagoon.JSON { }
