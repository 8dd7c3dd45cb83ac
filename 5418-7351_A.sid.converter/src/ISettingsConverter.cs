/*
 * Declares a single-method contract for running a conversion that reports through user messages.
 */
using Obtanix.SettingsConversion;

namespace Obtanix
{
    public interface ISettingsConverter
    {
        void Convert(IUserMessages userMessages);
    }
}
