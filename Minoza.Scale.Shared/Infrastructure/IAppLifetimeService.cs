/*
 * Declares one contract, Exit, for ending the running application.
 */
namespace Minoza.Scale.Shared.Infrastructure
{
    public interface IAppLifetimeService
    {
        void Exit();
    }
}
