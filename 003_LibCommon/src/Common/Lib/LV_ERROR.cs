namespace LibCommon.Common.Lib
{
    //lv 操作的错误码
    public enum LV_ERROR : ushort
    {
        LV_OK = 0,     //正确
        LV_IMAGE_PATH_NULL,    //image路径是空
        LV_BIN_PATH_NULL,      //固件路径是空
        LV_LOAD_IMAGE_FAILED,  //加载图片失败
        LV_BIN_PATH_FAILED,    //生成二进制固件失败
        LV_IMAGE_TOO_BIG,      //图片太太太么大了
    };
}
