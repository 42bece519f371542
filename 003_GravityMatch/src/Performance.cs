/*
 * Counts frames and updates, and once at least 1000 ms have passed, turns the counts into
 * per-second rates and starts counting again. Update must receive each update's elapsed
 * milliseconds, and FrameDrawal must run once per drawn frame.
 */
namespace GravityMatch
{
    class Performance
    {
        float frame;
        float update;
        float time;
        float fps;
        float updates;

        /// <summary>
        /// Frames per second
        /// </summary>
        public float FPS
        {
            get { return this.fps; }
        }

        /// <summary>
        /// Updates per second
        /// </summary>
        public float Updates
        {
            get { return this.updates; }
        }


        public Performance()
        {
            this.frame = 0;
            this.time = 0;
            this.fps = 0;
            this.updates = 0;
        }

        public void Update(int Milliseconds)
        {
            this.time += Milliseconds;
            this.update++;

            if (this.time >= 1000)
            {
                // For example, 61 frames over 1016 ms gives about 60.04 fps. Each rate stays until
                // the next window closes.
                this.fps = this.frame / this.time * 1000f;
                this.updates = this.update / this.time * 1000f;
                this.frame = 0;
                this.time = 0;
                this.update = 0;
            }
        }

        public void FrameDrawal()
        {
            this.frame++;
        }
    }
}
