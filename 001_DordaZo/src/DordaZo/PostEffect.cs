/*
 * Gives full-screen effects a shared base. The constructor creates a viewport-sized colour target
 * with a depth buffer, and Begin redirects drawing into it. Subclasses can then read that target
 * in DrawFinal, once LoadContent has prepared their content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Valvilix.SelveTro.DordaZo
{
    public abstract class PostEffect
    {
        protected GraphicsDevice graphicsDevice;
        protected SpriteBatch spriteBatch;
        protected RenderTarget2D mainBuffer;

        public abstract void LoadContent(ContentManager content, string location);
        public abstract void DrawFinal();


        public PostEffect(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            this.graphicsDevice = graphicsDevice;
            this.spriteBatch = spriteBatch;

            mainBuffer = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24);
        }

        public void Begin()
        {
            graphicsDevice.SetRenderTarget(mainBuffer);
        }
    }
}
