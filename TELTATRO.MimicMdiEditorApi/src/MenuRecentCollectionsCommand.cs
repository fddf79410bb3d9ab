/*
 * Declares the menu-group command titled "Recent Collections"; it overrides only that title.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using TELTATRO.AppControls;
    using TELTATRO.AppKit;

    [MenuCommandGroup]
    public class MenuRecentCollectionsCommand : MenuCommand
    {
        public override string MenuTitle => "Recent Collections";
    }
}
