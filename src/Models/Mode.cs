/*
 * Four named values start at one, so default(Mode), zero, matches none.
 */
namespace WebApplication1.Models
{
    public enum Mode
    {
        AlphaNumeric = 1,
        Alphabets = 2,
        Numeric = 3,
        Arithmetic = 4
    }
}
