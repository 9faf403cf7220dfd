/*
 * Declares an empty class whose public constructor does nothing.
 */
namespace MidaLia
{
    class CCRM
    {
        public CCRM()
        {
        }
    }
}
