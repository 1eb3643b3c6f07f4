/*
 * Widget kinds run from Screen at 0 to Win at 11, with Defaut at -1, so default(WidgetType) is
 * Screen, not Defaut.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum WidgetType
    {
        Defaut = -1,
        Screen,
        Text,
        Button,
        Image,
        SeekBar,
        ImageSeekBar,
        Switch,
        Arc,
        TabView,
        Tab,
        Page,
        Win
    }
}
