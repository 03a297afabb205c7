namespace DG.Tweening { class __a {} }
