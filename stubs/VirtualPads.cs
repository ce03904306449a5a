// Stand-in for the Xbox controller, a device: where SDL sees no controller at the start, two SDL
// virtual game controllers are attached for players one and two, with no button held, so that
// MonoGame's GamePad reports them connected. A real pad is used as it is.
using System.Runtime.InteropServices;

namespace Meep_2
{
    public static class VirtualPads
    {
        const string Sdl = "libSDL2-2.0.so.0";
        const int GameController = 1;

        [DllImport(Sdl)] static extern int SDL_NumJoysticks();
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);

        public static void AttachIfNone()
        {
            if (SDL_NumJoysticks() > 0) return;
            SDL_JoystickAttachVirtual(GameController, 6, 15, 0);
            SDL_JoystickAttachVirtual(GameController, 6, 15, 0);
        }
    }
}
