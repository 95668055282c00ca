namespace torbetra.Common.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The program's images, from Resources.resources.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("torbetra.Common.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap info_box_blue
        {
            get { return (Bitmap)ResourceManager.GetObject("info_box_blue"); }
        }

        internal static Bitmap attach20
        {
            get { return (Bitmap)ResourceManager.GetObject("attach20"); }
        }

        internal static Bitmap anketa
        {
            get { return (Bitmap)ResourceManager.GetObject("anketa"); }
        }

        internal static Bitmap _32_сохранить
        {
            get { return (Bitmap)ResourceManager.GetObject("_32_сохранить"); }
        }

        internal static Bitmap attach
        {
            get { return (Bitmap)ResourceManager.GetObject("attach"); }
        }

        internal static Bitmap _32_открыть
        {
            get { return (Bitmap)ResourceManager.GetObject("_32_открыть"); }
        }

        internal static Bitmap organization
        {
            get { return (Bitmap)ResourceManager.GetObject("organization"); }
        }

        internal static Bitmap save_packet
        {
            get { return (Bitmap)ResourceManager.GetObject("save_packet"); }
        }

        internal static Bitmap email_send
        {
            get { return (Bitmap)ResourceManager.GetObject("email_send"); }
        }

        internal static Bitmap printer_3
        {
            get { return (Bitmap)ResourceManager.GetObject("printer_3"); }
        }

        internal static Bitmap gnome_mail_send_receive
        {
            get { return (Bitmap)ResourceManager.GetObject("gnome_mail_send_receive"); }
        }

        internal static Bitmap _32_создать
        {
            get { return (Bitmap)ResourceManager.GetObject("_32_создать"); }
        }

        internal static Bitmap warning
        {
            get { return (Bitmap)ResourceManager.GetObject("warning"); }
        }

        internal static Bitmap add_sign
        {
            get { return (Bitmap)ResourceManager.GetObject("add_sign"); }
        }

        internal static Bitmap refresh_model
        {
            get { return (Bitmap)ResourceManager.GetObject("refresh_model"); }
        }
    }
}
