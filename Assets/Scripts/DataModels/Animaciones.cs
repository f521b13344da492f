namespace Scripts.DataModels
{
	/// <summary>
	/// Carousel kind of a news item (NovedadesModel.animacion). Any other value, 0 included, gives
	/// the fading slider.
	/// </summary>
	public enum Animaciones
	{
		ANIMACION_3D = 1,
		ANIMACION_MOVIMIENTRO = 2
	}
}
