/*
 * Adds a bloom glow to the scene held in the inherited main buffer. LoadContent loads the shader
 * and fills its Gaussian sample weights and offsets, and SetBlurSigma recomputes them. DrawFinal
 * thresholds the scene into one back-buffer-sized target, blurs it horizontally into the second,
 * blurs it vertically back into the first, and then adds that over the scene on screen. Both need
 * LoadContent first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Valvilix.SelveTro.DordaZo
{
    public class Bloom : PostEffect
    {
        Effect bloom;

        /// <summary>
        /// These two targets take turns for the separable blur, and after DrawFinal's passes
        /// renderTargetOne holds the finished glow.
        /// </summary>
        RenderTarget2D renderTargetOne, renderTargetTwo;

        Rectangle destinationRectangle;

        float sigma;


        public Bloom(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, float sigma) : base(graphicsDevice, spriteBatch)
        {
            renderTargetOne = new RenderTarget2D(graphicsDevice, graphicsDevice.PresentationParameters.BackBufferWidth, graphicsDevice.PresentationParameters.BackBufferHeight);
            renderTargetTwo = new RenderTarget2D(graphicsDevice, graphicsDevice.PresentationParameters.BackBufferWidth, graphicsDevice.PresentationParameters.BackBufferHeight);

            destinationRectangle = new Rectangle(0, 0, graphicsDevice.PresentationParameters.BackBufferWidth, graphicsDevice.PresentationParameters.BackBufferHeight);

            this.sigma = sigma;
        }


        public override void DrawFinal()
        {
            if (bloom == null)
            {
                throw new NullReferenceException("LoadContent has to be called!");
            }

            // Immediate mode sends each draw at once, so the technique, Vertical flag and render
            // target set between draws apply to that draw alone.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, bloom);


            bloom.CurrentTechnique = bloom.Techniques["Threshold"];
            graphicsDevice.SetRenderTarget(renderTargetOne);
            spriteBatch.Draw(mainBuffer, destinationRectangle, Color.White);


            bloom.CurrentTechnique = bloom.Techniques["Blur"];


            graphicsDevice.SetRenderTarget(renderTargetTwo);
            bloom.Parameters["Vertical"].SetValue(false);
            spriteBatch.Draw(renderTargetOne, destinationRectangle, Color.White);

            graphicsDevice.SetRenderTarget(renderTargetOne);
            bloom.Parameters["Vertical"].SetValue(true);
            spriteBatch.Draw(renderTargetTwo, destinationRectangle, Color.White);

            spriteBatch.End();
            // Going back to the back buffer, the additive pass below adds the blurred highlights
            // onto the original scene.
            graphicsDevice.SetRenderTarget(null);
            graphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive);

            spriteBatch.Draw(mainBuffer, destinationRectangle, Color.White);
            spriteBatch.Draw(renderTargetOne, destinationRectangle, Color.White);

            spriteBatch.End();
        }


        public override void LoadContent(ContentManager content, string location)
        {
            if (content == null || location == null) throw new ArgumentNullException();

            bloom = content.Load<Effect>(location);

            SetBloomParameters();
        }

        public void SetBlurSigma(float sigma)
        {
            this.sigma = sigma;

            SetBloomParameters();
        }

        private void SetBloomParameters()
        {
            if (bloom == null)
            {
                throw new NullReferenceException("LoadContent has to be called!");
            }

            EffectParameter weightsParameter, offsetsParameter;


            weightsParameter = bloom.Parameters["SampleWeights"];
            offsetsParameter = bloom.Parameters["SampleOffsets"];


            // dx and dy are one texel in texture coordinates, so the offsets below are counted in
            // texels.
            float dx = 1.0f / renderTargetOne.Width;
            float dy = 1.0f / renderTargetOne.Height;

            // The sample count comes from the shader's array length. Index 0 is the centre tap,
            // and each later pair is a tap on either side of it. With 15 samples, i runs 1, 3,
            // ..., 13, which gives pairs at ±1.5, ±3.5, ..., ±13.5 texels with weights for
            // distances 1 to 7.
            int sampleCount = weightsParameter.Elements.Count;
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];


            float totalWeight = sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            for (int i = 1; i < sampleCount - 1; i += 2)
            {
                float weight = ComputeGaussian((i + 1) / 2);

                sampleWeights[i] = weight;
                sampleWeights[i + 1] = weight;

                totalWeight += weight * 2;

                float sampleOffset = i + 0.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                sampleOffsets[i] = delta;
                sampleOffsets[i + 1] = -delta;
            }


            // Dividing by the centre weight plus twice each pair weight makes the weights sum to
            // one, so the blur keeps overall brightness.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                sampleWeights[i] /= totalWeight;
            }


            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }


        private float ComputeGaussian(float x)
        {
            // The weights are normalised afterwards, so only the exponential's shape affects the
            // blur and the leading factor cancels out.
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * sigma)) * Math.Exp(-(x * x) / (2 * sigma * sigma)));
        }
    }
}
