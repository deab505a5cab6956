/*
 * Declares an empty internal class that holds no members or behavior.
 */
namespace TORTEZA.OAuthWebMailReader
{
    class CommonLiterals
    {

    }
}
