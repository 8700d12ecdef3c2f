namespace SearchGameData {
  /// <summary>
  /// Where a search looks: the master data only, or what the player owns (book/search/).
  /// </summary>
  public enum SEARCH_TYPE {
    MASTER_DATA,
    USER_DATA,
  }
}
