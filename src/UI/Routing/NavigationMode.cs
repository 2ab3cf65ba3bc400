namespace ElteVan.Mimicry.UI.Routing
{
	/// <summary>
	/// Интерпретация дальнейшей навигации
	/// </summary>
	public enum NavigationMode
	{
		/// <summary>Переход на следующий экран</summary>
		Push,
		/// <summary>Замена текущего экрана (не добавляется в историю и не закрывается <see cref="View"/>)</summary>
		Replace,
		/// <summary>Очистка стека и переход к указанному экрану</summary>
		Clear
	}
}
