/*
 * Wraps a list of characters and keeps a separately stored current selection. InsertCharacter
 * keeps creation order by placing a character before the first one created later. AddCharacter
 * appends without ordering, and Sort restores ascending creation order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterList {

  private List<Character> _characters;
  private Character _current;

  public delegate bool Filter(Character character);

  // accessors

  public Character currentSelect {
    get { return _current; }
    set { _current = value; }
  }

  public CharacterList() {
    _characters = new List<Character>();
    _current = null;
  }

  /// <summary>
  /// Leaves _current at its default null, the same as the parameterless constructor.
  /// </summary>
  public CharacterList(int capacity) {
    _characters = new List<Character>(capacity);
  }

  public void AddCharacter(Character character) {
    _characters.Add(character);
  }

  /// <summary>
  /// Example: with creation times 1, 3 and 5, a new time of 4 gives pos 2, so the list becomes 1,
  /// 3, 4, 5. With equal times the new character goes after the existing ones, because only a
  /// strictly later time stops the scan.
  /// </summary>
  public void InsertCharacter(Character character) {
    int pos = _characters.Count;
    for (int i=0; i < _characters.Count; ++i) {
      if (_characters[i].created > character.created) {
        pos = i; break;
      }
    }
    if (pos != _characters.Count) {
      _characters.Insert(pos, character);
    } else {
      _characters.Add(character);
    }
  }

  public void RemoveCharacter(Character character) {
    _characters.Remove(character);
  }

  public void Clear() {
    _characters.Clear();
  }

  public List<Character> Query(System.Predicate<Character> filter) {
    return ListUtils.FindAll<Character>(_characters, filter);
  }

  /// <summary>
  /// Throws ArgumentOutOfRangeException for an index outside 0 to Count-1, unlike GetLast, which
  /// returns null on an empty list.
  /// </summary>
  public Character Get(int index) {
    return _characters[index];
  }

  public Character GetLast() {
    if (_characters.Count > 0) {
      return _characters[_characters.Count-1];
    }
    return null;
  }

  public int GetCharacterIndex(Character character) {
    return _characters.IndexOf(character);
  }

  public int Count {
    get { return _characters.Count; }
  }

  public int CountByCategory(string cat) {
    // Weight is compared with ==, so the category string must match exactly, including case.
    int count = ListUtils.CountIf<Character>(_characters, obj => obj.Weight == cat);
    return count;
  }

  /// <summary>
  /// Returns the List struct enumerator so foreach works directly on a CharacterList; changing the
  /// list during iteration makes the enumerator throw.
  /// </summary>
  public List<Character>.Enumerator GetEnumerator() {
    return _characters.GetEnumerator();
  }

  public bool HasCategory(string category) {
    int pos = _characters.FindIndex(obj => obj.Weight == category);
    return pos != -1;
  }

  /// <summary>
  /// List.Sort is not stable, so characters with equal creation times may change their relative
  /// order.
  /// </summary>
  public void Sort() {
    _characters.Sort(new Comparison<Character>(delegate(Character x, Character y) {
      return DateTime.Compare(x.created, y.created);
    }));
  }
}
