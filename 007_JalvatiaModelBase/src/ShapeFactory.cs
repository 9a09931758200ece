/*
 * Builds one indexed geometry that holds a unit square and a 64-segment disc of radius 0.5, both
 * centred on the origin in the z=0 plane, and pairs it with a shader material that paints every
 * fragment one opaque colour. The square uses vertices 0–3 and indices 0–5; the disc's centre is
 * vertex 4 and its triangles start at index 6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using THREE; // C# THREE 라이브러리
using ColorC = THREE.Color; // 네임스페이스 충돌 방지

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Instanced 방식으로 사각형과 원 형태의 Mesh 를 생성하는 클래스 입니다.
    /// </summary>
    internal static class ShapeFactory
    {
        public static (InstancedBufferGeometry, ShaderMaterial) CreateInstancedShapes(THREE.Color color)
        {
            var geometry = new InstancedBufferGeometry();

            var vertices = new List<Vector3>();
            var indices = new List<int>();

            // 1. 사각형 정의
            Vector3[] squareVertices = new Vector3[]
            {
            new Vector3(-0.5f, -0.5f, 0), // 좌하단
            new Vector3(0.5f, -0.5f, 0), // 우하단
            new Vector3(0.5f, 0.5f, 0), // 우상단
            new Vector3(-0.5f, 0.5f, 0)  // 좌상단
            };

            // 사각형 정점 추가
            int squareStartIndex = vertices.Count;
            // Its indices form two counter-clockwise triangles, (0,1,2) and (2,3,0).
            vertices.AddRange(squareVertices);

            // 사각형 인덱스 추가
            indices.Add(squareStartIndex); // 0
            indices.Add(squareStartIndex + 1); // 1
            indices.Add(squareStartIndex + 2); // 2
            indices.Add(squareStartIndex + 2); // 2
            indices.Add(squareStartIndex + 3); // 3
            indices.Add(squareStartIndex); // 0

            // 2. 원 정의
            int segments = 64; // 원을 그릴 때 분할할 선분 수
            Vector3 centerVertex = new Vector3(0, 0, 0);

            int circleStartIndex = vertices.Count;
            vertices.Add(centerVertex);
            // 원 정점 추가
            for (int i = 0; i <= segments; i++)
            {
                // i runs to 64 inclusive, giving 65 rim points at 5.625-degree steps; i = 64
                // reaches 2π, the same spot as i = 0.
                float theta = (float)(i / (float)segments * Math.PI * 2);
                vertices.Add(new Vector3((float)Math.Cos(theta) * 0.5f, (float)Math.Sin(theta) * 0.5f, 0));
            }

            // 삼각형 인덱스 추가
            for (int i = 1; i <= segments; i++)
            {
                indices.Add(circleStartIndex); // 중심 정점
                indices.Add(circleStartIndex + i); // 현재 점
                indices.Add(circleStartIndex + i + 1); // 다음 점
            }
            // The loop's last triangle ends on the duplicate rim vertex 69; this points it at
            // vertex 5, closing the fan as (4, 68, 5) and leaving vertex 69 unused. That makes 6 +
            // 64×3 = 198 indices.
            indices[indices.Count - 1] = (circleStartIndex + 1);

            // 3. Buffer Attribute 설정
            var posAttribute = new BufferAttribute<float>();
            posAttribute.ItemSize = 3;
            posAttribute.Type = typeof(float);
            // With ItemSize 3, each vertex becomes three consecutive floats in the flattened
            // buffer.
            posAttribute.CopyVector3sArray(vertices.ToArray());
            geometry.SetAttribute("position", posAttribute);
            geometry.SetIndex(indices.ToList());

            // 4. Shader Material 정의
            GLUniforms glu = new GLUniforms();
            glu.Add("uColor", new GLUniform() { { "value", color} });

            // projectionMatrix, modelViewMatrix and position are not declared here because
            // ShaderMaterial supplies them.
            string vertexShader = @"
            void main() {
                gl_Position = projectionMatrix * modelViewMatrix * vec4(position, 1.0);
            }
        ";

            string fragmentShader = @"
            uniform vec3 uColor;
            void main() {
                gl_FragColor = vec4(uColor, 1.0);
            }
        ";

            var material = new THREE.ShaderMaterial(null)
            {
                VertexShader = vertexShader,
                FragmentShader = fragmentShader
            };

            material.VertexColors = true;
            // Both faces are drawn, so the shapes remain visible from behind whatever the triangle
            // winding.
            material.Side = Constants.DoubleSide;

            return (geometry, material);
        }

    }
}
