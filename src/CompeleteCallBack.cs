/*
 * Declares the completion callback signature: a sender plus CompeleteCallBackArgs carrying a
 * result.
 */
namespace SCRConversionTool
{   
    public delegate void CompeleteCallBack(object sender, CompeleteCallBackArgs args);
}
