// Stand-in for Boo's runtime library, which NuGet does not serve: the scripts import the namespace and call nothing in it.
namespace Boo.Lang {}
