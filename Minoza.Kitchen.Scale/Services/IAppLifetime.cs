namespace Minoza.Kitchen.Scale.Services;

/// <summary>
/// Sluit de app af of start hem opnieuw.
/// </summary>
public interface IAppLifetime
{
    void Restart();

    void Exit();
}
