// Stand-in for UnityEngine.Assertions: the exception an assertion throws.
namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(message + "\n" + userMessage)
        {
        }
    }
}
