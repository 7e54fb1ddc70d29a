namespace Fenvonix
{
    /// <summary>
    /// 화면 공통 매개값
    /// </summary>
    public static class PARAM
    {
        /// <summary>
        /// MjDataGrid.SetMjStyle 의 그리드 모양
        /// </summary>
        public static class GRID_STYLE
        {
            /// <summary>수정하는 그리드</summary>
            public const MjWpfControls.MjDataGrid.MjDataGridStyle UPDATE = MjWpfControls.MjDataGrid.MjDataGridStyle.EDIT;
        }
    }
}
