// Stand-in for the AjaxControlToolkit library, which no package registry here serves. The page's
// code names its namespace but uses nothing of it, so the namespace is declared empty.
namespace AjaxControlToolkit
{
}
