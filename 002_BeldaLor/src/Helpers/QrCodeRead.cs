/*
 * Declares two callbacks: one for a QR code read that passes the text, and one for a cancelled
 * read.
 */
using System;
using ZXing;

namespace BeldaLor.Helpers
{
    public delegate void QrCodeRead(String pText);
    public delegate void QrCodeReadCanceled();
}
