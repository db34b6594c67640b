/*
 * Internal tutorial event ids 0 and 1; the hex 0x1 is 1.
 */
namespace Module.Tutorial
{
    enum TutorialEventID
    {
        TutorialViewOpen = 0,
        CloseButtonClick = 0x1
    }
}
