Option Explicit
Declare Function GetParent Lib "user32" Alias "GetParent" (ByVal hwnd As Long) As Long

Public Sub Greet(ByVal name As String)
Dim i As Integer
For i = 1 To 3
If i = 2 Then
Debug.Print "Hello, " & name
End If
Next i
End Sub
Function Twice(ByVal x As Long) As Long
Select Case x
Case 0
Twice = 0
Case Else
Twice = x * 2
End Select
End Function
