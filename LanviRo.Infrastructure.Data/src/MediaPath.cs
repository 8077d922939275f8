/*
 * Holds the photo, audio and video paths that LoadMediaPath reads from the first dtUserDetail row.
 * A property stays null unless set.
 */
namespace LanviRo.Infrastructure.Data
{
    public class MediaPath
    {
        string photoPath;
        string audioPath;
        string videoPath;

        public string PhotoPath
        {
            get { return photoPath; }
            set { photoPath = value; }
        }


        public string AudioPath
        {
            get { return audioPath; }
            set { audioPath = value; }
        }


        public string VideoPath
        {
            get { return videoPath; }
            set { videoPath = value; }
        }

    }
}
