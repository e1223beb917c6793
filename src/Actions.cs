/*
 * Lists the abstract input actions for fighting moves, dodges, movement, pause and menu
 * navigation.
 */
namespace PRIRATIX
{
    public enum Actions
    {
        LIGHT,
        HEAVY,
        JUMP,
        DODGE,
        DODGE_BACK,
        DODGE_FORWARD,
        MENU_ACCEPT,
        MENU_ACCEPT_NOT_MOUSE,
        MENU_BACK,
        MENU_UP,
        MENU_DOWN,
        MENU_LEFT,
        MENU_RIGHT,
        MENU_BUTTON_3,
        MENU_NEXT,
        MENU_PREVIOUS,
        PAUSE,
        MOVE_LEFT,
        MOVE_RIGHT,
        MOVE_UP,
        MOVE_DOWN,
        /// <summary>
        /// Not an action: its value, 21, equals the count of members above.
        /// </summary>
        NUM_ACTIONS
    }
}
