/*
 * Combines work-mode bits; Standalone, FullFeatured and Editor are all zero, meaning no bit is
 * set.
 */
using System;

namespace GarroTor
{
    [Flags]
    public enum WorkModes
    {
        /// <summary>
        /// Пустые флаги: одиночный режим, полный доступ, редактор.
        /// </summary>
        Standalone = 0,
        FullFeatured = 0,
        Editor = 0,
        Image = 1,
        Pdf = 1 << 1,
        Batch = 1 << 2,
        Readonly = 1 << 3,
        Viewer = 1 << 4,
        BatchImage = Batch + Image,
        BatchPdf = Batch + Pdf,
        ImageReadOnly = Image + Readonly,
        /// <summary>
        /// Composite modes add distinct bits, for example 1 + 4 + 8 = 13.
        /// </summary>
        BatchImageReadOnly = Image + Batch + Readonly
    }
}
