// Stands in for the Fyber ad network SDK: only its namespace is used.
namespace FyberPlugin
{
    public class Fyber
    {
    }
}
