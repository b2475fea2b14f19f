/*
 * Supplies shared drawing resources for the editor controls: fixed colors, lazily created text
 * formats and a lazily created visual-style renderer. The static StringFormats and Renderers
 * properties each build their set on first access and then return that same instance, so all
 * callers share one set of StringFormat objects and one renderer. Within each set, a format or
 * renderer is only built the first time its property is read, so nothing is allocated for styles
 * that are never drawn.
 */
namespace Telremex.Data.VSPEditor.Controls {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms.VisualStyles;
    
    
    internal static class DrawingResources {
        
        private static DrawingResources.StringFormatSet stringFormats;
        
        private static DrawingResources.RendererSet renderers;
        
        /// <summary>
        /// Created on first read and kept in the static field, so later reads return the same set;
        /// nothing here replaces it.
        /// </summary>
        public static DrawingResources.StringFormatSet StringFormats {
            get {
                if ((stringFormats == null)) {
                    stringFormats = new DrawingResources.StringFormatSet();
                }
                return stringFormats;
            }
        }
        
        /// <summary>
        /// Works like StringFormats; creating the set is cheap because its renderer is only built
        /// when PushButton is read.
        /// </summary>
        public static DrawingResources.RendererSet Renderers {
            get {
                if ((renderers == null)) {
                    renderers = new DrawingResources.RendererSet();
                }
                return renderers;
            }
        }
        
        /// <summary>
        /// Each property builds a new Color from fixed ARGB components on every read. The first
        /// argument is alpha, so both shadow colors are translucent black (99 and 128 of 255) while
        /// the rest are opaque.
        /// </summary>
        public static class Colors {
            
            public static System.Drawing.Color ShadowLight {
                get {
                    return System.Drawing.Color.FromArgb(99, 0, 0, 0);
                }
            }
            
            public static System.Drawing.Color ShadowDark {
                get {
                    return System.Drawing.Color.FromArgb(128, 0, 0, 0);
                }
            }
            
            public static System.Drawing.Color HighlightLight {
                get {
                    return System.Drawing.Color.FromArgb(255, 241, 232, 191);
                }
            }
            
            public static System.Drawing.Color HighlightMedium {
                get {
                    return System.Drawing.Color.FromArgb(255, 223, 198, 84);
                }
            }
            
            public static System.Drawing.Color HighlightDark {
                get {
                    return System.Drawing.Color.FromArgb(255, 214, 188, 74);
                }
            }
            
            public static System.Drawing.Color HighlightBorder {
                get {
                    return System.Drawing.Color.FromArgb(255, 174, 148, 47);
                }
            }
            
            public static System.Drawing.Color Selection {
                get {
                    return System.Drawing.Color.FromArgb(255, 10, 36, 106);
                }
            }
            
            public static System.Drawing.Color Control {
                get {
                    return System.Drawing.Color.FromArgb(255, 212, 208, 200);
                }
            }
            
            public static System.Drawing.Color Window {
                get {
                    return System.Drawing.Color.White;
                }
            }
        }
        
        /// <summary>
        /// Holds up to three StringFormat objects that differ only in horizontal alignment. All
        /// three center text vertically and trim overflowing text with an ellipsis character.
        /// </summary>
        public class StringFormatSet : System.IDisposable {
            
            private bool disposed;
            
            private System.Drawing.StringFormat leftFormat;
            
            private System.Drawing.StringFormat centerFormat;
            
            private System.Drawing.StringFormat rightFormat;
            
            public System.Drawing.StringFormat LeftAligned {
                get {
                    if ((leftFormat == null)) {
                        leftFormat = new System.Drawing.StringFormat();
                        leftFormat.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
                        leftFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                        // Near is the leading edge, which is the left side in left-to-right text;
                        // RightAligned uses Far for the trailing edge.
                        leftFormat.Alignment = System.Drawing.StringAlignment.Near;
                    }
                    return leftFormat;
                }
            }
            
            public System.Drawing.StringFormat Centered {
                get {
                    if ((centerFormat == null)) {
                        centerFormat = new System.Drawing.StringFormat();
                        centerFormat.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
                        centerFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                        centerFormat.Alignment = System.Drawing.StringAlignment.Center;
                    }
                    return centerFormat;
                }
            }
            
            public System.Drawing.StringFormat RightAligned {
                get {
                    if ((rightFormat == null)) {
                        rightFormat = new System.Drawing.StringFormat();
                        rightFormat.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
                        rightFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                        rightFormat.Alignment = System.Drawing.StringAlignment.Far;
                    }
                    return rightFormat;
                }
            }
            /// <summary>
            /// The finalizer runs the same Dispose path, so formats that were never disposed
            /// explicitly are released when the set is collected.
            /// </summary>
            ~StringFormatSet() {
                this.Dispose();
            }
            
            /// <summary>
            /// Disposes only the formats that were created, because properties that were never read
            /// leave their fields null. The disposed flag turns any second call into a no-op,
            /// whether it comes from code or from the finalizer.
            /// </summary>
            public void Dispose() {
                if ((this.disposed == false)) {
                    if ((this.rightFormat != null)) {
                        this.rightFormat.Dispose();
                    }
                    if ((this.centerFormat != null)) {
                        this.centerFormat.Dispose();
                    }
                    if ((this.leftFormat != null)) {
                        this.leftFormat.Dispose();
                    }
                    this.disposed = true;
                }
            }
        }
        
        public class RendererSet {
            
            private bool initialized;
            
            private System.Windows.Forms.VisualStyles.VisualStyleRenderer pushButtonRenderer;
            
            /// <summary>
            /// Returns null when the application does not render with visual styles and no renderer
            /// was built earlier, so callers need another drawing path for that case. Once built
            /// for the normal push-button state, the renderer is cached and returned even if that
            /// check would now fail.
            /// </summary>
            public System.Windows.Forms.VisualStyles.VisualStyleRenderer PushButton {
                get {
                    if ((System.Windows.Forms.Application.RenderWithVisualStyles && (pushButtonRenderer == null))) {
                        pushButtonRenderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.Button.PushButton.Normal);
                    }
                    return pushButtonRenderer;
                }
            }
        }
    }
}
