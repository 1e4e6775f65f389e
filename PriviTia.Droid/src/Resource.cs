namespace PriviTia.Droid
{
    /// <summary>
    /// Ids of the drawables in Resources/drawable, as the Android build numbers them.
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int album_art = 2131165276;
            public const int appicon = 2131165277;
            public const int exo_notification_pause = 2131165300;
            public const int exo_notification_play = 2131165301;
            public const int exo_notification_small_icon = 2131165302;
            public const int ic_notification = 2131165350;
            public const int privitia_logo = 2131165368;
        }
    }
}
