// 上部のnendバナー（BannerAdsMgrは登録しないので、基底の処理のまま）
public class BannerNendTop : BannerNendBase
{
}
